using System.Collections.Generic;

/// <summary>
/// An archetype's face: blinking, eye movement and the value of each pose by name.
/// </summary>
public class ArchetypeExpressionData
{
    public bool BlinkingEnabled;
    public float BlinkMinDelay;
    public float BlinkMaxDelay;
    public bool SaccadesEnabled;
    public Dictionary<string, float> ExpressionValues = new Dictionary<string, float>();
}
