/*
 * Checks ArgumentGuard's null checks: each method must throw ArgumentNullException whose ParamName
 * equals A.CX.I of a key tied to the argument's role, stop at the first null argument in its own
 * checking order, and throw nothing when every argument is non-null. Keys recur across methods, so
 * 139369 is named for a null first argument by both CheckValue and CheckValueFirstAndSecond.
 */
using System;
using ArgumentChecks;
using Xunit;

// The stand-in's scene and clock are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ArgumentGuardTests
{
    /// <summary>
    /// Any non-null object will do; it stands for an argument that was supplied.
    /// </summary>
    private static readonly object set = new object();

    /// <summary>
    /// Fails unless check throws exactly ArgumentNullException, since Assert.Throws rejects derived
    /// types, and its ParamName equals A.CX.I(key).
    /// </summary>
    private static void AssertNamed(int key, Action check)
    {
        ArgumentNullException e = Assert.Throws<ArgumentNullException>(check);
        Assert.Equal(A.CX.I(key), e.ParamName);
    }

    /// <summary>
    /// Rows with several nulls pin the order: CheckValueSeventhAndSixth(set, null, null) names
    /// 142984, and only once its second argument is set does 142955 appear, so the second argument
    /// is checked before the third.
    /// </summary>
    [Fact]
    public void EachCheckNamesItsKeyAndTheFirstNullArgumentWins()
    {
        AssertNamed(139369, () => ArgumentGuard.CheckValue(null));
        AssertNamed(142802, () => ArgumentGuard.CheckPair(null, null));
        AssertNamed(142817, () => ArgumentGuard.CheckPair(set, null));
        AssertNamed(139369, () => ArgumentGuard.CheckValueFirstAndSecond(null, null, null));
        AssertNamed(142832, () => ArgumentGuard.CheckValueFirstAndSecond(set, null, null));
        AssertNamed(142841, () => ArgumentGuard.CheckValueFirstAndSecond(set, set, null));
        AssertNamed(142841, () => ArgumentGuard.CheckValueAndSecond(set, null));
        AssertNamed(142858, () => ArgumentGuard.CheckValueAndThird(set, null));
        AssertNamed(142877, () => ArgumentGuard.CheckOtherPair(null, set));
        AssertNamed(142888, () => ArgumentGuard.CheckOtherPair(set, null));
        AssertNamed(142984, () => ArgumentGuard.CheckValueSeventhAndSixth(set, null, null));
        AssertNamed(142955, () => ArgumentGuard.CheckValueSeventhAndSixth(set, set, null));
        AssertNamed(143021, () => ArgumentGuard.CheckFive(null, null, null, null, null));
        AssertNamed(143076, () => ArgumentGuard.CheckFive(set, set, set, null, null));
        AssertNamed(142955, () => ArgumentGuard.CheckFive(set, set, set, set, null));
        AssertNamed(142955, () => ArgumentGuard.CheckValueFourthFifthAndSixth(set, set, set, null));
    }

    /// <summary>
    /// Passes as long as no call throws; there are no assertions.
    /// </summary>
    [Fact]
    public void NothingIsThrownWhenAllArgumentsAreSet()
    {
        ArgumentGuard.CheckValue(set);
        ArgumentGuard.CheckPair(set, set);
        ArgumentGuard.CheckValueFirstAndSecond(set, set, set);
        ArgumentGuard.CheckValueAndFirst(set, set);
        ArgumentGuard.CheckValueAndSecond(set, set);
        ArgumentGuard.CheckValueAndThird(set, set);
        ArgumentGuard.CheckOtherPair(set, set);
        ArgumentGuard.CheckValueAndFourth(set, set);
        ArgumentGuard.CheckValueFourthAndFifth(set, set, set);
        ArgumentGuard.CheckValueFourthAndSixth(set, set, set);
        ArgumentGuard.CheckValueSeventhAndSixth(set, set, set);
        ArgumentGuard.CheckValueSeventhAndSecond(set, set, set);
        ArgumentGuard.CheckFive(set, set, set, set, set);
        ArgumentGuard.CheckValueFourthFifthAndSixth(set, set, set, set);
    }
}
