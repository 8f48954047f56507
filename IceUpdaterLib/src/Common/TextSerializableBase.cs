/*
 * Writes the text a subclass supplies to a stream as UTF-8 bytes, synchronously or asynchronously.
 * Encoding.UTF8.GetBytes adds no byte-order mark, so the stream receives only the encoded text.
 */
using System.IO;
using System.Threading.Tasks;
using System.Text;

namespace IceUpdaterLib.Common {

    public interface ITextSerializable {
        void SerializeTo(Stream output);
    }

    public abstract class TextSerializableBase : ITextSerializable {
        public abstract string GetSerializableText();

        /// <summary>
        /// The stream is neither flushed nor closed here; the caller keeps ownership of it.
        /// </summary>
        public virtual async Task SerializeToAsync(Stream output) {
            var content = GetSerializableText();
            var contentBytes = Encoding.UTF8.GetBytes(content);
            await output.WriteAsync(contentBytes, 0, contentBytes.Length);
        }

        public virtual void SerializeTo(Stream output) {
            var content = GetSerializableText();
            var contentBytes = Encoding.UTF8.GetBytes(content);
            output.Write(contentBytes, 0, contentBytes.Length);
        }
    }
}
