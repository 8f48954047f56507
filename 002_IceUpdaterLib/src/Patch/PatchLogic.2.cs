using Ionic.Zip;

namespace IceUpdaterLib.Patch {
}
