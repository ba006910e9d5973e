using System;

/// <summary>
/// A UI that fills a list with selectables and tells when it has done so.
/// </summary>
public interface ISelectablePopulator
{
    event Action SelectableContentPopulated;
}
