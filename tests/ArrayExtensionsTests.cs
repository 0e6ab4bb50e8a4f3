using System;
using SelroRia.Machine;
using Xunit;

namespace SelroRia.Tests {
	public class ArrayExtensionsTests {
		[Fact]
		public void InitSetsEveryElementAndFillRepeatsUpToTheEnd() {
			Int32[] Values = new Int32[5];
			Values.Init(7);
			Assert.Equal(new[] { 7, 7, 7, 7, 7 }, Values);

			Values.Fill(new[] { 1, 2 });
			Assert.Equal(new[] { 1, 2, 1, 2, 1 }, Values);
		}
	}
}
