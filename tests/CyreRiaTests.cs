/*
 * Checks that `BoundedStack` holds at most its capacity, drops its oldest entry when pushed past
 * that capacity, and throws a plain `Exception` when peeked or popped while empty.
 */
using System;
using CyreRia;
using Xunit;

public class BoundedStackTests
{
    [Fact]
    public void PushPastCapacityOverwritesTheOldest()
    {
        var stack = new BoundedStack<int>(3);
        // Pushing 1 to 4 into room for 3 drops 1, which leaves 4, 3 and 2 from the top down.
        for (int i = 1; i <= 4; i++) stack.Push(i);

        Assert.Equal(3, stack.Count);
        Assert.Equal(4, stack.Peek(0));
        Assert.Equal(new[] { 4, 3, 2 }, new[] { stack.Pop(), stack.Pop(), stack.Pop() });
        // `Assert.Throws<Exception>` passes only when the exception's exact type is `Exception`,
        // not a subclass.
        Assert.Throws<Exception>(() => stack.Pop());
    }

    [Fact]
    public void ClearEmptiesTheStack()
    {
        var stack = new BoundedStack<string>(2);
        stack.Push("a");
        stack.Clear();

        Assert.Equal(0, stack.Count);
        Assert.Throws<Exception>(() => stack.Peek(null));
        Assert.Throws<Exception>(() => stack.Pop());
    }
}
