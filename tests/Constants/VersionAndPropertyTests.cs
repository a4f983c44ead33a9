/*
 * Checks AxVersion parsing, comparison, formatting and conversion, along with the property-id and
 * event-type helpers in the constants namespace. Versions are built from text, numbers, file paths
 * or System.Version. Property ids carry a name and two flags that can be read back, and event
 * types are sorted into kinds.
 */
using Quaratia;
using Quaratia.Constants;

namespace Tests.Constants;

public class VersionAndPropertyTests
{
    [Fact]
    public void VersionsParseCompareAndPrint()
    {
        // Four-part text parses to a version equal to the constant, and it lies between 8.0.5 and
        // 9.0.
        var version = new AxVersion("8.1.0.3350");

        Assert.Equal(AxConstants.ASSEMBLY_VERSION_8, version);
        Assert.True(version > new AxVersion(8, 0, 5) && version < new AxVersion("9.0"));
        // ToString with MINOR_DIGIT prints only major and minor, and ToStringMinorIfNecessary
        // leaves out a zero minor.
        Assert.Equal("8.1", version.ToString(AxVersion.MINOR_DIGIT));
        Assert.Equal("9", new AxVersion(9).ToStringMinorIfNecessary());
        // FromPath reads the version from the file name with its extension removed; a name that is
        // not a version throws ArgumentException.
        Assert.Equal(new AxVersion(9, 0, 1, 2), AxVersion.FromPath("/store/9.0.1.2.version"));
        // Between includes its bounds by default, so a version lies between 8 and itself; with
        // inclusive false it does not.
        Assert.True(version.Between(new AxVersion(8), version));
        Assert.False(version.Between(new AxVersion(8), version, inclusive: false));
        Assert.Equal(new AxVersion(8, 0, 5), version.ToFileVersion());
        Assert.Equal(new AxVersion(9, 0, 1), new AxVersion(9, 0, 1, 7).ToFileVersion());
        Assert.Equal(new AxVersion(11, 0, 0, 4137), AxConstants.ASSEMBLY_VERSION);
        // A two-part System.Version converts with the missing parts printed as zero.
        Assert.Equal("3.1.0.0", new Version(3, 1).ToAxVersion().ToString());
    }

    [Fact]
    public void VersionTextThatDoesNotParseThrows()
    {
        Assert.Throws<FormatException>(() => new AxVersion("8.x"));
        Assert.Throws<ArgumentException>(() => AxVersion.FromPath("/store/notes.txt"));
        // Comparing null with a version throws ArgumentNullException instead of returning false.
        Assert.Throws<ArgumentNullException>(() => null < new AxVersion(1));
    }

    [Fact]
    public void PropertyIdsCarryNameAndFlagsAndEventsTheirKind()
    {
        var doaName = PName.SIZE.ToDOAName(true, false);
        Assert.Equal(PName.SIZE, doaName.Name());
        Assert.True(doaName.Determined());
        Assert.False(doaName.Overridden());
        Assert.Equal("Size", PName.SIZE.Name());
        Assert.Equal("StateStyles", PName.IX_STYLES.Name());
        // Name throws KeyNotFoundException for an id that has no name entry.
        Assert.Throws<KeyNotFoundException>(() => PName.PIN_HORIZONTAL.Name());

        Assert.Equal(BoolOverride.FALSE, false.ToOverride());
        // Use is true for TRUE and false for IGNORE.
        Assert.True(((BoolOverride?)BoolOverride.TRUE).Use());
        Assert.False(((BoolOverride?)BoolOverride.IGNORE).Use());

        Assert.True(IxEventType.OnMouseUp.Mouse());
        // An event type can belong to more than one kind: OnBeforeItemLoad is both a repeater
        // event and hidden.
        Assert.True(IxEventType.OnBeforeItemLoad.Repeater() && IxEventType.OnBeforeItemLoad.IsHidden());
        Assert.True(IxEventType.Raised.Master());
        Assert.False(IxEventType.OnAdaptiveViewChange.SyntheticMouse());
    }
}
