/// <summary>
/// The upgrades, in the order of their tabs: a tab number is cast to this.
/// </summary>
public enum IncrementalItem
{
    MaxSpeed,
    Acceleration,
    MoneyEarning
}
