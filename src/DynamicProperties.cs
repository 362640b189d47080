using System.Collections.Generic;

/// <summary>
/// Named properties from the game's data: each a value and up to two parameters.
/// </summary>
public class DynamicProperties
{
    public Dictionary<string, string> Values = new Dictionary<string, string>();
    public Dictionary<string, string> Params1 = new Dictionary<string, string>();
    public Dictionary<string, string> Params2 = new Dictionary<string, string>();
}
