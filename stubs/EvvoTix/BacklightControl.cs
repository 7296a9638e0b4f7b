// Stand-in for the vendor's Torritix Backlight Control provider library (EvvoTix, a device driver's COM server).
// Only the members that the project calls; see README "Stand-ins".
namespace EvvoTix
{
    /// <summary>One resume choice that the provider offers.</summary>
    public class BacklightResumeOption
    {
        public BacklightResumeValue Value { get; set; }
    }
}
