/*
 * Checks that the gold balance alone picks the grade, and that 30 envelope draws per balance stay
 * inside that grade's configured range.
 */
using Xunit;

public class MoneyTests
{
    [Fact]
    public void BalancePicksGradeAndEnvelopeAmounts()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        MyGameInfo info = MyGameInfo.Instance;
        info.IsFristLogin = 1;
        info.Golds = 90f;
        Game.Launch();
        // Launch keeps the preset 90 gold and derives grade 4 from it.
        Assert.Equal(90f, info.Golds);
        Assert.Equal(4, info.grade);
        (float golds, int grade)[] cases =
        {
            (0f, 1), (75.4f, 1), (75.5f, 2), (81.9f, 2), (82f, 3), (86.4f, 3), (86.5f, 4), (90.9f, 4),
            (91f, 5), (94.4f, 5), (94.5f, 6), (96.9f, 6), (97f, 7), (99.4f, 7), (99.5f, 8), (500f, 8)
        };
        // Each boundary is tested from both sides: 75.4 is grade 1 and 75.5 is grade 2, and
        // gradeConfig.id must agree with grade.
        foreach (var (golds, grade) in cases)
        {
            info.Golds = golds;
            Assert.Equal(grade, info.grade);
            Assert.Equal(grade, info.gradeConfig.id);
            for (int i = 0; i < 30; i++)
            {
                float hongbao = info.GetHongbao();
                if (grade == 7)
                {
                    // Grade 7 draws are a fixed 0.01 rather than a value from a range.
                    Assert.Equal(0.01f, hongbao);
                }
                else
                {
                    Assert.InRange(hongbao, info.gradeConfig.min - 0.001f, info.gradeConfig.max + 0.001f);
                }
                Assert.True(info.GetHongbaoHalf() >= 0.01f);
            }
        }
        // Golds is 500 (grade 8) here, so a full draw gives 0 while the half draw still floors at
        // 0.01.
        Assert.Equal(0f, info.GetHongbao());
        Assert.Equal(0.01f, info.GetHongbaoHalf());
    }
}
