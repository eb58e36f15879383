/*
 * Yields start indices where a byte pattern occurs within a segment or an offset and count range.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Utils
{
	internal interface ISubsequenceScanner
	{
		IEnumerable<int> IndicesOf(ArraySegment<byte> slice, byte[] pattern);
		IEnumerable<int> IndicesOf(byte[] buffer, int offset, int count, byte[] pattern);
	}
}
