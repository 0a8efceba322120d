// Stand-in for the host's analyzer SDK (EegAnalyzersB): the base class of an analyzer plug-in,
// which shows the plug-in's form in the host, stores the fed EEG and events and asks the client
// through m_iRunAnalyzerEvents.
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using EegAnalyzersB.Interfaces;
using FenreLin.BData;

namespace EegAnalyzersB
{
	public enum RunAnalyzerState
	{
		STOPPED,
		RUNNING,
	};

	public enum RunAnalyzerMode
	{
		RECORDED,
	};

	public enum OptionsDialogMode
	{
		REVIEW,
	};

	public abstract class EegAnalyzer
	{
		public const uint MAXSCAN = uint.MaxValue;

		// Feed modes of OnStartPlay: at recording speed, one epoch then wait, the rest of the exam.
		public const short FEED_PLAY = 0;
		public const short FEED_STEP = 1;
		public const short FEED_ALL = 2;

		protected IRunAnalyzerEvents m_iRunAnalyzerEvents;
		protected Form m_mainForm;
		protected EegBuffer m_eegBuffer;
		protected ExamTechInfo m_examTechInfo;

		private string m_name = "";
		private DataEvents m_eegEvents = new DataEvents();
		private uint m_currentScan = MAXSCAN;
		private RunAnalyzerMode m_analyzerMode;
		private RunAnalyzerState m_runAnalyzerState = RunAnalyzerState.STOPPED;
		private RunToolbar m_runToolbar;
		private PrintDocument m_printDocument = new PrintDocument();

		protected EegAnalyzer()
		{
			m_printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public EegBuffer EegBuffer
		{
			get { return m_eegBuffer; }
		}

		public DataEvents EegEvents
		{
			get { return m_eegEvents; }
		}

		public double EegSampleRate
		{
			get { return m_examTechInfo.SampleRate; }
		}

		/// <summary>
		/// The scan after the last one fed; MAXSCAN until data is fed.
		/// </summary>
		public uint CurrentScan
		{
			get { return m_currentScan; }
		}

		public RunAnalyzerMode AnalyzerMode
		{
			get { return m_analyzerMode; }
		}

		public RunAnalyzerState RunAnalyzerState
		{
			get { return m_runAnalyzerState; }
		}

		public RunToolbar RunToolbar
		{
			get { return m_runToolbar; }
			set { m_runToolbar = value; }
		}

		public PrintDocument PrintDocument
		{
			get { return m_printDocument; }
		}

		public virtual int OpenAnalyzer(int hWnd, int mode)
		{
			m_analyzerMode = (RunAnalyzerMode)mode;
			string examTechInfoXmlString;
			m_iRunAnalyzerEvents.OnGetExamTechInfo(out examTechInfoXmlString);
			m_examTechInfo = new ExamTechInfo(examTechInfoXmlString);

			// The main form fills the host's control, or is a window of its own where there is none.
			Control host = Control.FromHandle(new IntPtr(hWnd));
			if (host != null)
			{
				m_mainForm.TopLevel = false;
				m_mainForm.Dock = DockStyle.Fill;
				host.Controls.Add(m_mainForm);
			}
			m_mainForm.Show();
			return 1;
		}

		/// <summary>
		/// Takes numberOfArrayElements / channels scans, each a value per channel in uV, the first
		/// being scanNumber, only while running and only whole scans; returns 1 when taken.
		/// </summary>
		public virtual int FeedData(int numberOfArrayElements, float[] dataArray, uint scanNumber, double timeMsec)
		{
			int channelCount = m_examTechInfo.Channels.Length;
			if (m_runAnalyzerState != RunAnalyzerState.RUNNING
				|| numberOfArrayElements <= 0 || numberOfArrayElements % channelCount != 0)
				return 0;

			int scanCount = numberOfArrayElements / channelCount;
			m_eegBuffer.AddData(dataArray, scanCount);
			m_currentScan = scanNumber + (uint)scanCount;

			// The client's events of the fed scans, one XML string each: <Event DateTime="..." Text="..."/>
			string eventStringXml;
			m_iRunAnalyzerEvents.OnGetNextEegEventReset("", scanNumber, m_currentScan - 1);
			m_iRunAnalyzerEvents.OnGetNextEegEvent(out eventStringXml);
			while (!String.IsNullOrEmpty(eventStringXml))
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(eventStringXml);
				XmlElement element = document.DocumentElement;
				m_eegEvents.Events.Add(new DataEvent(
					XmlConvert.ToDateTime(element.GetAttribute("DateTime"), XmlDateTimeSerializationMode.RoundtripKind),
					element.GetAttribute("Text")));
				m_iRunAnalyzerEvents.OnGetNextEegEvent(out eventStringXml);
			}
			return 1;
		}

		public virtual int StartAnalyzer()
		{
			if (m_runAnalyzerState == RunAnalyzerState.STOPPED)
				m_eegEvents.Events.Clear();
			m_runAnalyzerState = RunAnalyzerState.RUNNING;
			return 1;
		}

		public virtual int StopAnalyzer()
		{
			m_runAnalyzerState = RunAnalyzerState.STOPPED;
			return 1;
		}

		public virtual int ProcessHotKey(string hotKeyString)
		{
			return 0;
		}

		public virtual int SetAction(string actionStr)
		{
			return 0;
		}

		public virtual void SetupClick()
		{
		}

		public virtual void HelpClick()
		{
		}

		protected virtual void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
		}

		public void StartPlayClick()
		{
			Play(FEED_PLAY);
		}

		public void StepClick()
		{
			Play(FEED_STEP);
		}

		public void RunClick()
		{
			Play(FEED_ALL);
		}

		public void StopPlayClick()
		{
			m_iRunAnalyzerEvents.OnStopPlay();
			StopAnalyzer();
		}

		public void GiveFocusToClient()
		{
			m_iRunAnalyzerEvents.OnGiveFocusToClient();
		}

		/// <summary>
		/// A new run gets a new buffer of the given seconds; a running one keeps its own.
		/// </summary>
		protected void CreateEegBufferIfNeeded(int seconds)
		{
			if (m_eegBuffer == null || m_runAnalyzerState == RunAnalyzerState.STOPPED)
				m_eegBuffer = new EegBuffer(m_examTechInfo, seconds);
		}

		private void Play(short feedMode)
		{
			// One epoch is the buffer's seconds of scans.
			if (StartAnalyzer() == 1)
				m_iRunAnalyzerEvents.OnStartPlay((int)(m_eegBuffer.Seconds * EegSampleRate), feedMode);
		}
	}

	public static class WinApi
	{
		/// <summary>
		/// Starts the program, found on PATH.
		/// </summary>
		public static void StartProcess(string file, string arguments, bool waitForExit)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(file, arguments);
			startInfo.UseShellExecute = false;
			using (Process process = Process.Start(startInfo))
			{
				if (waitForExit)
					process.WaitForExit();
			}
		}
	}
}
