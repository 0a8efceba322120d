using System;
using System.Runtime.InteropServices;
using FenreLin.BData;

namespace CsaAnalyzer
{
	/// <summary>
	/// Takes one epoch of every channel from the EEG buffer and calculates its power spectrum.
	/// </summary>
	[ComVisible(false)]
	public class CsaDataMatrix
	{
		private EegBuffer m_eegBuffer;
		private uint m_scanOffset;          // scans to pass over before the first epoch
		private int m_epochLengthSec;
		private int m_scansPerEpoch;
		private int m_freqRangeHz;
		private bool m_removeAverage;
		private double[] m_freqSteps;       // Hz between two spectrum bins, per channel
		private double[] m_cos;             // cos and sin of 2 pi m / N, m = 0 .. N - 1, for an
		private double[] m_sin;             // epoch of N samples
		private float[][] m_epochData;      // the latest epoch, per channel
		private float[][] m_powerSpectrum;  // its power at every bin, per channel

		public CsaDataMatrix(EegBuffer eegBuffer, ExamTechInfo examTechInfo,
			uint scanOffset, int epochLengthSec, int freqRangeHz, bool removeAverage)
		{
			m_eegBuffer = eegBuffer;
			m_scanOffset = scanOffset;
			m_epochLengthSec = epochLengthSec;
			m_scansPerEpoch = (int)(epochLengthSec * examTechInfo.SampleRate);
			m_freqRangeHz = freqRangeHz;
			m_removeAverage = removeAverage;

			int channelCount = examTechInfo.Channels.Length;
			m_freqSteps = new double[channelCount];
			for (int channel = 0; channel < channelCount; channel++)
				m_freqSteps[channel] = 1.0 / epochLengthSec;

			m_cos = new double[m_scansPerEpoch];
			m_sin = new double[m_scansPerEpoch];
			for (int m = 0; m < m_scansPerEpoch; m++)
			{
				double angle = 2 * Math.PI * m / m_scansPerEpoch;
				m_cos[m] = Math.Cos(angle);
				m_sin[m] = Math.Sin(angle);
			}
		}

		public int NumberOfSecondsForFFT
		{
			get { return m_epochLengthSec; }
		}

		public double[] FreqSteps
		{
			get { return m_freqSteps; }
		}

		public float[][] PowerSpectrum
		{
			get { return m_powerSpectrum; }
		}

		/// <summary>
		/// Takes the next epoch of data not yet reviewed and, if asked, removes each channel's mean.
		/// </summary>
		public void ExtractNextDataAverage()
		{
			if (m_scanOffset > 0)
			{
				m_eegBuffer.ReadNonReviewedData((int)m_scanOffset);
				m_scanOffset = 0;
			}

			m_epochData = m_eegBuffer.ReadNonReviewedData(m_scansPerEpoch);
			if (!m_removeAverage)
				return;
			foreach (float[] samples in m_epochData)
			{
				double sum = 0;
				foreach (float sample in samples)
					sum += sample;
				float average = (float)(sum / samples.Length);
				for (int n = 0; n < samples.Length; n++)
					samples[n] -= average;
			}
		}

		/// <summary>
		/// The power of every bin k * FreqStep up to the frequency range: 2 |X(k)|^2 / N^2 of the
		/// epoch's N samples, so that a sine of amplitude A on a bin gives A * A / 2; in dB if
		/// logarithmic.
		/// </summary>
		public void CalculatePowerSpectrum(bool logarithmic)
		{
			m_powerSpectrum = new float[m_epochData.Length][];
			for (int channel = 0; channel < m_epochData.Length; channel++)
			{
				float[] samples = m_epochData[channel];
				int sampleCount = samples.Length;
				// The same bin count as CsaImageBuilder.AllocateDrawingPoints reads.
				int binCount = (int)(m_freqRangeHz / m_freqSteps[channel]) + 1;
				float[] spectrum = new float[binCount];
				for (int k = 0; k < binCount; k++)
				{
					double re = 0, im = 0;
					for (int n = 0; n < sampleCount; n++)
					{
						int m = (int)((long)k * n % sampleCount);
						re += samples[n] * m_cos[m];
						im -= samples[n] * m_sin[m];
					}
					double power = 2 * (re * re + im * im) / ((double)sampleCount * sampleCount);
					spectrum[k] = (float)(logarithmic ? 10 * Math.Log10(power) : power);
				}
				m_powerSpectrum[channel] = spectrum;
			}
		}
	}
}
