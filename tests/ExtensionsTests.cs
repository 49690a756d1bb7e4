/*
 * Checks the array helpers: appending, inserting at the front and at the end, and removing only
 * the first equal item. It also checks that the source array stays unchanged and that the same
 * array comes back when nothing matches.
 */
using Xunit;

public class ExtensionsTests
{
	[Fact]
	public void ArrayHelpersAddInsertAndRemove()
	{
		int[] start = { 1, 2, 3 };
		Assert.Equal(new[] { 1, 2, 3, 4 }, start.AddItemToArray(4));
		Assert.Equal(new[] { 9, 1, 2, 3 }, start.InsertItemToArray(0, 9));
		Assert.Equal(new[] { 1, 2, 3, 9 }, start.InsertItemToArray(3, 9));
		Assert.Equal(new[] { 1, 3 }, start.RemoveItemFromArray(2));
		Assert.Equal(new[] { 1, 2, 3 }, start);
	}

	[Fact]
	public void RemoveTakesOnlyTheFirstMatchAndReturnsTheOriginalWhenNoneMatches()
	{
		int[] repeated = { 5, 7, 5 };
		Assert.Equal(new[] { 7, 5 }, repeated.RemoveItemFromArray(5));
		Assert.Same(repeated, repeated.RemoveItemFromArray(8));
		int[] last = { 1, 2 };
		Assert.Equal(new[] { 1 }, last.RemoveItemFromArray(2));
	}
}
