using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace TelreRex.MobileApp.Tests;

public class StartCodeScannerTests
{
	[Fact]
	public void AStartCodeEndingAtTheSliceEndIsFoundAndOneCutByItsStartIsNot()
	{
		// The one scanner built is 022's (internal to the TelreRex assembly), which the mobile app
		// shares: it is reached by name.
		var scannerType = Type.GetType("TelreRex.Utils.BoyerMooreHorspool, TelreRex", throwOnError: true)!;
		var scanner = Activator.CreateInstance(scannerType, nonPublic: true);
		var indicesOf = scannerType.GetMethod("IndicesOf", new[] { typeof(ArraySegment<byte>), typeof(byte[]) })!;

		byte[] buffer = { 0, 0, 0, 1, 0x65, 0, 0, 0, 1, 0x41, 0, 0 };
		var slice = new ArraySegment<byte>(buffer, 1, 8);
		var found = (IEnumerable<int>)indicesOf.Invoke(scanner, new object[] { slice, new byte[] { 0, 0, 0, 1 } })!;

		Assert.Equal(new[] { 5 }, found.ToArray());
	}
}
