/*
 * `Modulus` returns a value from 0 to m − 1 even for a negative number, where C#'s % gives −1 for
 * −7 % 3. `GetInstanceName` returns an object's `Name` property value.
 */
using ETMath.Extensions;
using Xunit;

public class SmallLibrariesTests
{
    [Fact]
    public void ModulusOfNegativeIsPositive()
    {
        Assert.Equal(2, (-7).Modulus(3));
        Assert.Equal(0, (-6).Modulus(3));
        Assert.Equal(1, 7.Modulus(3));
    }

    class Named { public string Name { get { return "stack"; } } }

    [Fact]
    public void GetInstanceNameReadsTheNameProperty()
    {
        Assert.Equal("stack", ETReflection.ETReflection.GetInstanceName(new Named()));
    }
}
