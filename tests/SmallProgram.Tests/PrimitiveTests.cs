/*
 * Checks Primitive's operators and arrays. Numeric text acts as a number, and other text
 * concatenates and compares as text. Setting an array value returns a new value and leaves earlier
 * ones unchanged.
 */
namespace SmallProgram.Tests
{
	using BriteLio.SmallProgram.Library;
	using Xunit;

	public class PrimitiveTests
	{
		[Fact]
		public void AddsNumbersAndJoinsText()
		{
			Assert.Equal("3.5", (((Primitive)1 + 2.5)).ToString());
			Assert.Equal("1a", ((Primitive)1 + "a").ToString());
			Assert.Equal("-6", (-((Primitive)"2" * 3)).ToString());
		}

		[Fact]
		public void ComparesNumbersAsNumbersAndTextAsText()
		{
			Assert.True((Primitive)"10" > 9);
			// "9a" is not numeric, so both sides compare as text, and "1" sorts before "9".
			Assert.True((Primitive)"10" < "9a");
			Assert.True((Primitive)"2.0" == 2);
		}

		[Fact]
		public void NestedArraysKeepTheirOtherEntries()
		{
			Primitive a = new Primitive();
			a = Primitive.SetArrayValue(Primitive.SetArrayValue("x", Primitive.GetArrayValue(a, 1), 1), a, 1);
			Primitive before = a;
			a = Primitive.SetArrayValue(Primitive.SetArrayValue("y", Primitive.GetArrayValue(a, 1), 2), a, 1);

			Assert.Equal("x", Primitive.GetArrayValue(Primitive.GetArrayValue(a, 1), 1).ToString());
			Assert.Equal("y", Primitive.GetArrayValue(Primitive.GetArrayValue(a, 1), 2).ToString());
			// before still has no entry 2, so SetArrayValue did not change the array it was given.
			Assert.Equal("", Primitive.GetArrayValue(Primitive.GetArrayValue(before, 1), 2).ToString());
		}

		[Fact]
		public void OnlyTrueIsTrue()
		{
			Assert.True((Primitive)"true");
			// Only the text "true" is true, so "1" and an empty Primitive are false.
			Assert.False((Primitive)"1");
			Assert.False(new Primitive());
		}
	}
}
