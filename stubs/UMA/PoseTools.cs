// Stand-in for the UMA avatar library's expression player: the face's pose values by pose name and
// the settings of blinking and eye movement; it animates nothing.
using UnityEngine;

namespace UMA.PoseTools
{
    public class ExpressionPlayer : MonoBehaviour
    {
        public static string[] PoseNames = new string[]
        {
            "headUp_Down", "headLeft_Right", "jawOpen_Close", "mouthSmile", "browsUp_Down", "leftEyeOpen_Close", "rightEyeOpen_Close"
        };

        public bool overrideMecanimNeck;
        public bool overrideMecanimHead;
        public bool overrideMecanimJaw;
        public bool overrideMecanimEyes;
        public bool enableBlinking;
        public float minBlinkDelay;
        public float maxBlinkDelay;
        public bool enableSaccades;

        public float[] Values { get; set; } = new float[PoseNames.Length];
    }

    public class UMAExpressionPlayer : ExpressionPlayer
    {
        public UMAExpressionSet expressionSet;

        /// <summary>Every pose back to 0.</summary>
        public void Reset()
        {
            this.Values = new float[PoseNames.Length];
        }
    }

    public class UMAExpressionSet : ScriptableObject
    {
    }
}
