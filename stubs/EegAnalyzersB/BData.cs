// Stand-in for the host's analyzer SDK (FenreLin.BData): the exam's technical data, the buffer of
// fed EEG, its clock and the exam's events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace FenreLin.BData
{
	/// <summary>
	/// The exam's sample rate, start time and channels, read from the client's XML:
	/// &lt;ExamTechInfo SampleRate="256" StartTime="..."&gt;&lt;Channel Name="Fp1" Color="Red"/&gt;...
	/// </summary>
	public class ExamTechInfo
	{
		private double m_sampleRate;
		private DateTime m_startTime;
		private Channel[] m_channels;

		public ExamTechInfo(string examTechInfoXmlString)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(examTechInfoXmlString);
			XmlElement root = document.DocumentElement;
			m_sampleRate = XmlConvert.ToDouble(root.GetAttribute("SampleRate"));
			m_startTime = XmlConvert.ToDateTime(root.GetAttribute("StartTime"), XmlDateTimeSerializationMode.RoundtripKind);
			XmlNodeList nodes = root.GetElementsByTagName("Channel");
			m_channels = new Channel[nodes.Count];
			for (int i = 0; i < nodes.Count; i++)
			{
				XmlElement element = (XmlElement)nodes[i];
				m_channels[i] = new Channel(element.GetAttribute("Name"), ColorTranslator.FromHtml(element.GetAttribute("Color")));
			}
		}

		public double SampleRate
		{
			get { return m_sampleRate; }
		}

		public DateTime StartTime
		{
			get { return m_startTime; }
		}

		public Channel[] Channels
		{
			get { return m_channels; }
		}
	}

	public class Channel
	{
		public string name;
		private Color m_channelColor;

		public Channel(string channelName, Color channelColor)
		{
			name = channelName;
			m_channelColor = channelColor;
		}

		public Color ChannelColor
		{
			get { return m_channelColor; }
		}
	}

	public class EegClock
	{
		private DateTime m_startTime;
		private double m_sampleRate;

		public EegClock(DateTime startTime, double sampleRate)
		{
			m_startTime = startTime;
			m_sampleRate = sampleRate;
		}

		public long DateTimeToScan(DateTime dateTime)
		{
			return (long)Math.Round((dateTime - m_startTime).TotalSeconds * m_sampleRate);
		}
	}

	/// <summary>
	/// The fed EEG of every channel. It holds at least the seconds it was made for, and drops only
	/// data that has been reviewed.
	/// </summary>
	public class EegBuffer
	{
		private int m_seconds;
		private double m_sampleRate;
		private Channel[] m_channels;
		private int m_capacityScans;
		private List<float>[] m_data;
		private int m_reviewedScans;
		private EegClock m_clock;

		public EegBuffer(ExamTechInfo examTechInfo, int seconds)
		{
			m_seconds = seconds;
			m_sampleRate = examTechInfo.SampleRate;
			m_channels = examTechInfo.Channels;
			m_capacityScans = (int)(seconds * m_sampleRate);
			m_data = new List<float>[examTechInfo.Channels.Length];
			for (int channel = 0; channel < m_data.Length; channel++)
				m_data[channel] = new List<float>();
			m_clock = new EegClock(examTechInfo.StartTime, m_sampleRate);
		}

		public int Seconds
		{
			get { return m_seconds; }
		}

		public double SampleRate
		{
			get { return m_sampleRate; }
		}

		public Channel[] Channels
		{
			get { return m_channels; }
		}

		public EegClock Clock
		{
			get { return m_clock; }
		}

		/// <summary>
		/// Appends scanCount scans, each a value per channel.
		/// </summary>
		public void AddData(float[] dataArray, int scanCount)
		{
			int channelCount = m_data.Length;
			for (int scan = 0; scan < scanCount; scan++)
				for (int channel = 0; channel < channelCount; channel++)
					m_data[channel].Add(dataArray[scan * channelCount + channel]);

			int drop = Math.Min(m_data[0].Count - m_capacityScans, m_reviewedScans);
			if (drop <= 0)
				return;
			foreach (List<float> channelData in m_data)
				channelData.RemoveRange(0, drop);
			m_reviewedScans -= drop;
		}

		public double GetNonReviewedDataAmountSec()
		{
			return (m_data[0].Count - m_reviewedScans) / m_sampleRate;
		}

		/// <summary>
		/// Returns the next scanCount scans not yet reviewed, per channel, and marks them reviewed.
		/// </summary>
		public float[][] ReadNonReviewedData(int scanCount)
		{
			float[][] data = new float[m_data.Length][];
			for (int channel = 0; channel < m_data.Length; channel++)
				data[channel] = m_data[channel].GetRange(m_reviewedScans, scanCount).ToArray();
			m_reviewedScans += scanCount;
			return data;
		}

		/// <summary>
		/// Returns up to scanCount of the newest scans, per channel.
		/// </summary>
		public float[][] GetRecentData(int scanCount)
		{
			int count = Math.Min(scanCount, m_data[0].Count);
			float[][] data = new float[m_data.Length][];
			for (int channel = 0; channel < m_data.Length; channel++)
				data[channel] = m_data[channel].GetRange(m_data[channel].Count - count, count).ToArray();
			return data;
		}
	}

	public class DataEvent
	{
		public string text;
		private DateTime m_dateTime;

		public DataEvent(DateTime dateTime, string eventText)
		{
			m_dateTime = dateTime;
			text = eventText;
		}

		public DateTime DateTime
		{
			get { return m_dateTime; }
		}
	}

	public class DataEvents
	{
		private List<DataEvent> m_events = new List<DataEvent>();

		public List<DataEvent> Events
		{
			get { return m_events; }
		}
	}
}
