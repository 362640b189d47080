/*
 * Validates method arguments by throwing ArgumentNullException for the first null it finds,
 * checking parameters strictly in declaration order. Each method is a fixed combination of one to
 * five checks. The exception argument comes from A.CX.I with a numeric argument tied to each
 * parameter position, so several methods share the same argument for the same logical parameter.
 */
using System;

namespace ArgumentChecks
{
    /// <summary>
    /// Holds no state, and every method returns normally only when all of its arguments are
    /// non-null.
    /// </summary>
    static class ArgumentGuard
    {
        public static void CheckValue(object first)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));
        }

        /// <summary>
        /// Uses its own A.CX.I arguments for both positions rather than the 139369 that CheckValue
        /// uses, so a null here is reported under different names than in the Value-prefixed
        /// methods.
        /// </summary>
        public static void CheckPair(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(142802));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142817));
        }

        /// <summary>
        /// Checks run top to bottom and stop at the first throw, so if both second and third are
        /// null only the second is reported.
        /// </summary>
        public static void CheckValueFirstAndSecond(object first, object second, object third)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142832));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142841));
        }

        public static void CheckValueAndFirst(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142832));
        }

        public static void CheckValueAndSecond(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142841));
        }

        public static void CheckValueAndThird(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142858));
        }

        /// <summary>
        /// Like CheckPair, neither check uses 139369, so this pair is reported independently of the
        /// Value-prefixed methods.
        /// </summary>
        public static void CheckOtherPair(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(142877));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142888));
        }

        public static void CheckValueAndFourth(object first, object second)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142901));
        }

        /// <summary>
        /// Shares the 142901 argument for its second parameter with CheckValueAndFourth and
        /// CheckValueFourthAndSixth, so callers of these get the same reported name for that
        /// position.
        /// </summary>
        public static void CheckValueFourthAndFifth(object first, object second, object third)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142901));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142924));
        }

        public static void CheckValueFourthAndSixth(object first, object second, object third)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142901));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142955));
        }

        /// <summary>
        /// The third parameter reuses 142955, the same argument that CheckFive gives its fifth
        /// parameter and CheckValueFourthAndSixth gives its third.
        /// </summary>
        public static void CheckValueSeventhAndSixth(object first, object second, object third)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142984));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142955));
        }

        public static void CheckValueSeventhAndSecond(object first, object second, object third)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142984));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142841));
        }

        /// <summary>
        /// When several arguments are null, only the earliest is reported. For example, with first
        /// non-null and third and fifth null, the exception comes from the third check only.
        /// </summary>
        public static void CheckFive(object first, object second, object third, object fourth, object fifth)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(143021));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(143032));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(143043));

            if (fourth == null)
                throw new ArgumentNullException(A.CX.I(143076));

            if (fifth == null)
                throw new ArgumentNullException(A.CX.I(142955));
        }

        /// <summary>
        /// Combines the checks of CheckValueFourthAndFifth with a final 142955 check, so all four
        /// positions are validated in one call in that order.
        /// </summary>
        public static void CheckValueFourthFifthAndSixth(object first, object second, object third, object fourth)
        {
            if (first == null)
                throw new ArgumentNullException(A.CX.I(139369));

            if (second == null)
                throw new ArgumentNullException(A.CX.I(142901));

            if (third == null)
                throw new ArgumentNullException(A.CX.I(142924));

            if (fourth == null)
                throw new ArgumentNullException(A.CX.I(142955));
        }
    }
}
