/*
 * Enumerations for backlight timeout units, resume triggers and illumination levels, tagged with
 * TypeIdentifier for type equivalence with an embedded interop type.
 */
using System.Runtime.InteropServices;

namespace EvvoTix
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so reordering or inserting changes
    /// the numbers exchanged with the equivalent type.
    /// </summary>
    [TypeIdentifier("82a65799-82e6-49ca-979a-86e54ac7e4d8", "EvvoTix.BacklightTimeoutUnit")]
    public enum BacklightTimeoutUnit
    {
        Never,
        UnitSeconds,
        UnitMinutes,
        UnitHours,
        UnitDays
    }

    [TypeIdentifier("82a65799-82e6-49ca-979a-86e54ac7e4d8", "EvvoTix.BacklightResumeValue")]
    public enum BacklightResumeValue
    {
        ResumeOnKeyPress,
        ResumeHIDActivity
    }

    [TypeIdentifier("82a65799-82e6-49ca-979a-86e54ac7e4d8", "EvvoTix.BacklightIlluminationValue")]
    public enum BacklightIlluminationValue
    {
        IlluminationOff,
        IlluminationOnLowLight,
        IlluminationOnFull,
        IlluminationOn75,
        IlluminationOn50,
        IlluminationOn25
    }
}
