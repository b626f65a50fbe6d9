using IKsPayBasic;
using suixingPay;
using Xunit;

public class SxPayTests
{
    readonly IKsPayChannel channel = new SxPay();

    [Fact]
    public void ApplyAuthChannel_is_true_only_for_a_listed_wallet()
    {
        Assert.True(channel.ApplyAuthChannel("微信"));
        Assert.False(channel.ApplyAuthChannel("现金"));
    }
}
