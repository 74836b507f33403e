/// <summary>
/// Profile keys of the example profile MainScene asks the master for.
/// </summary>
public enum ProfilePropertyCodes
{
    Name,
    Items,
    Skills,
    Gears,
    Stats,
    Currency
}
