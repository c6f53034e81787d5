using Xunit;

public class Jobs
{
    [Fact]
    public void EncryptStringMovesEachCharacterUpByItsPositionPlusOne()
    {
        Assert.Equal("bdf", new CrossPromoGetInfo().encryptString("abc"));
    }
}
