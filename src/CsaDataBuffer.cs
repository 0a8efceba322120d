using System.Collections.Generic;
using System.Runtime.InteropServices;
using FenreLin.BData;

namespace CsaAnalyzer
{
	/// <summary>
	/// Keeps the newest power spectra of every channel of the exam.
	/// </summary>
	[ComVisible(false)]
	public class CsaDataBuffer
	{
		private CsaChannelBuffer[] m_csaChannelBuffers;

		public CsaDataBuffer(EegBuffer eegBuffer, ExamTechInfo examTechInfo, int capacity)
		{
			m_csaChannelBuffers = new CsaChannelBuffer[examTechInfo.Channels.Length];
			for (int channel = 0; channel < m_csaChannelBuffers.Length; channel++)
				m_csaChannelBuffers[channel] = new CsaChannelBuffer(examTechInfo.Channels[channel], capacity);
		}

		public CsaChannelBuffer[] CsaChannelBuffers
		{
			get { return m_csaChannelBuffers; }
		}

		public void AddAnalysisResult(CsaDataMatrix csaDataMatrix)
		{
			for (int channel = 0; channel < m_csaChannelBuffers.Length; channel++)
				m_csaChannelBuffers[channel].AddPowerSpectrum(csaDataMatrix.PowerSpectrum[channel]);
		}
	}

	/// <summary>
	/// The newest power spectra of one channel, up to the capacity.
	/// </summary>
	[ComVisible(false)]
	public class CsaChannelBuffer
	{
		private Channel m_channel;
		private int m_capacity;
		private List<float[]> m_powerSpectra = new List<float[]>();

		public CsaChannelBuffer(Channel channel, int capacity)
		{
			m_channel = channel;
			m_capacity = capacity;
		}

		public Channel Channel
		{
			get { return m_channel; }
		}

		internal void AddPowerSpectrum(float[] powerSpectrum)
		{
			m_powerSpectra.Add(powerSpectrum);
			if (m_powerSpectra.Count > m_capacity)
				m_powerSpectra.RemoveAt(0);
		}

		/// <summary>
		/// -1 gives the newest spectrum, -2 the one before and so on; null where none is held.
		/// </summary>
		public float[] GetPowerSpectrum(int index)
		{
			int position = m_powerSpectra.Count + index;
			if (index >= 0 || position < 0)
				return null;
			return m_powerSpectra[position];
		}
	}
}
