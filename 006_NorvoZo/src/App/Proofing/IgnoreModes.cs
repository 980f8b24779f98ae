namespace App.Proofing
{
    /// <summary>How the spell checker treats words in capitals.</summary>
    internal enum UpperCaseIgnoreMode
    {
        OFF,
        ON,
        ALL_CAPITALS_ONLY
    }

    /// <summary>When "ignore all" of the spell check dialog is offered.</summary>
    internal enum IgnoreAllMode
    {
        OFF,
        ON,
        WHEN_ATTEMPTED,
        WHEN_ATTEMPTED_AFTER_IGNORE_SELECTED
    }
}
