namespace CsaAnalyzer
{
	/// <summary>
	/// These are colour scheme choices. The Reverse values invert the Hot and Cold ramps.
	/// </summary>
	internal enum DsaColors
	{
		Hot = 0,
		Cold = 1,
		ReverseHot = 2,
		ReverseCold = 3,
	};

	internal enum CsaMode
	{
		Csa = 0, 
		Dsa = 1, 
		Both = 2,
	};

	internal enum SpectralEdgeMode
	{
		Boxes = 0, 
		Lines = 1,
	};
}
