/*
 * Checks the extension methods on the AxKeys flags enum. A key value combines a key code with
 * modifier bits, and the methods split, set, clear, name and classify those parts and map to and
 * from virtual-key codes. The tests also pin the mapping between digit-row and numeric-keypad keys
 * and show that the space modifier and the Mac control key are bits separate from Control.
 */
using Quaratia.Constants;

namespace Tests.Constants;

public class AxKeysTests
{
    [Fact]
    public void DigitKeysSitFortyBelowTheirNumpadKeys()
    {
        // The mapping works both ways: D0 gives NumPad0 and NumPad3 gives back D3.
        Assert.Equal(AxKeys.NumPad0, AxKeys.D0.GetNumpadEquivalent());
        Assert.Equal(AxKeys.NumPad9, AxKeys.D9.GetNumpadEquivalent());
        Assert.Equal(AxKeys.D3, AxKeys.NumPad3.GetDigitKeyEquivalent());
    }

    [Fact]
    public void ModifiersAndKeyCodeSplitIntoTheirOwnBits()
    {
        // KeyCode keeps only the key, F5, and Modifiers keeps only the modifier bits, which equal
        // the combined ControlShift value; Name writes the modifiers, a dash and the key.
        var keys = AxKeys.Control | AxKeys.Shift | AxKeys.F5;

        Assert.Equal(AxKeys.F5, keys.KeyCode());
        Assert.Equal(AxKeys.ControlShift, keys.Modifiers());
        Assert.Equal("ControlShift - F5", keys.Name());
        Assert.True(keys.ControlShiftOnly());
        // A value made only of modifier bits counts as a modifier; a plain letter does not.
        Assert.True((AxKeys.Control | AxKeys.Shift).IsModifier());
        Assert.False(AxKeys.A.IsModifier());
    }

    [Fact]
    public void SpaceModifierAndMacControlAreBitsOfTheirOwn()
    {
        // Control does not include the space-modifier bit, and MacControl does not include
        // Control.
        Assert.False(AxKeys.Control.SpaceModifier());
        Assert.False(AxKeys.MacControl.Control());
        Assert.True((AxKeys.SpaceModifier | AxKeys.Space).SpaceModifier());
        Assert.True(AxKeys.MacControl.MacControlOnly());
    }

    [Fact]
    public void VirtualKeyTableMapsBothWays()
    {
        Assert.Equal(65, AxKeys.A.VirtualKey());
        // Modifier bits are ignored, so Control plus F5 gives the same code as F5 alone;
        // FromVirtualKey also accepts a char, so '0' maps to D0.
        Assert.Equal(116, (AxKeys.Control | AxKeys.F5).VirtualKey());
        Assert.Equal(16, AxKeys.Shift.VirtualKey());
        Assert.Equal(AxKeys.LeftCtrl, AxKeysFunctions.FromVirtualKey(162));
        Assert.Equal(AxKeys.D0, AxKeysFunctions.FromVirtualKey('0'));
    }

    [Fact]
    public void ModifiersAreSetAndClearedAndKeysClassified()
    {
        var save = AxKeys.Control | AxKeys.S;

        Assert.Equal("Control - S", save.Name());
        // SetModifier adds a modifier by default and removes it when passed false.
        Assert.Equal(AxKeys.ControlShift | AxKeys.S, save.SetModifier(AxKeys.Shift));
        Assert.Equal(AxKeys.S, save.SetModifier(AxKeys.Control, false));
        // A left-side modifier key counts toward OnlyModifiers, while a letter combined with
        // Control does not.
        Assert.True((AxKeys.Control | AxKeys.LeftShift).OnlyModifiers());
        Assert.False(save.OnlyModifiers());
        Assert.True(AxKeys.Left.IsArrowKey());
        // An arrow key with a modifier held is not counted as an arrow key.
        Assert.False((AxKeys.Shift | AxKeys.Left).IsArrowKey());
        Assert.True(AxKeys.F5.IsBetween(AxKeys.F1, AxKeys.F12));
        Assert.False(AxKeys.A.IsBetween(AxKeys.F1, AxKeys.F12));
    }
}
