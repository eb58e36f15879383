using System;
using TelreRex.MobileApp.Shared;
using Xunit;

namespace TelreRex.MobileApp.Tests;

public class MetadataParserTests
{
	// Parameter sets that libx264 (High profile, 1280x720) and libx265 (Main, 640x360) wrote,
	// each behind a four-byte start code; the H.265 one holds emulation-prevention bytes.
	private static readonly byte[] H264Sps = Convert.FromHexString(
		"00000001" + "6764001facd9405005bb011000000300100000030320f1831960");
	private static readonly byte[] H265Sps = Convert.FromHexString(
		"00000001" + "42010101600000030090000003000003003fa00502016965959a4932bc05a0200000030020000003032100");
	private static readonly byte[] H265Pps = Convert.FromHexString("00000001" + "4401c172b46240");
	private static readonly byte[] H265Vps = Convert.FromHexString(
		"00000001" + "40010c01ffff01600000030090000003000003003f959809");

	[Fact]
	public void H264SpsGivesTheFrameSize()
	{
		var parser = new H264NEWMetadataParser();
		parser.Initialize(H264Sps);
		Assert.Equal((1280, 720), parser.GetWidthAndHeight());
	}

	[Fact]
	public void H264KeepsItsDefaultSizeForTooShortData()
	{
		var parser = new H264NEWMetadataParser();
		parser.Initialize(new byte[] { 0, 0, 1 });
		Assert.Equal((480, 480), parser.GetWidthAndHeight());
	}

	[Fact]
	public void H265SpsGivesTheFrameSize()
	{
		var parser = new H265MetadataParser();
		parser.Initialize(H265Sps);
		Assert.Equal((640, 360), parser.GetWidthAndHeight());
	}

	[Fact]
	public void H265FindsTheSpsBehindTheVps()
	{
		var parser = new H265MetadataParser();
		parser.Initialize([.. H265Vps, .. H265Sps]);
		Assert.Equal((640, 360), parser.GetWidthAndHeight());
	}

	[Fact]
	public void H265FallsBackWhenTheFirstUnitIsNoSps()
	{
		var parser = new H265MetadataParser();
		parser.Initialize(H265Pps);
		Assert.Equal((320, 240), parser.GetWidthAndHeight());
	}
}
