/*
 * Enums used by the Zlib code: the public compression mode, strategy and flush kind, plus internal
 * block states and deflate flavors. ZlibStreamFlavor runs 1950, 1951 and 1952 through C#'s
 * implicit increment.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}

	public enum CompressionMode
	{
		Compress,
		Decompress
	}

	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}

	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}

	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}

	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
