/*
 * Description attribute whose text goes through Locale.GetText the first time Description is read;
 * the isReplaced flag makes later reads return the stored result without converting it again.
 */
using System;
using System.ComponentModel;

namespace Quaratia.Core;

[AttributeUsage(AttributeTargets.All)]
internal class SRDescriptionAttribute : DescriptionAttribute
{
    #region Fields

    private bool isReplaced;

    #endregion // Fields

    #region Constructors

    public SRDescriptionAttribute(string description) : base(description)
    {
    }

    #endregion // Constructors

    public override string Description
    {
        get
        {
            if (!isReplaced)
            {
                isReplaced = true;
                DescriptionValue = Locale.GetText(DescriptionValue);
            }

            return DescriptionValue;
        }
    }
}
