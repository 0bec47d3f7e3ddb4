// Stand-in for the HASP dongle library (a device that cannot be had here): the members that the
// two programs call. No dongle is ever found, so Login always refuses.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7
    }

    public class HaspFeature
    {
        public int Feature { get; private set; }

        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature { Feature = feature };
        }
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
