// Stand-in for the EEG review program that loads the CSA Analyzer plug-in (see README.md): it
// reads an exam from a CSV file, opens the analyzer in its window, lists the analyzer's actions
// and feeds it the EEG and events it asks for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using EegAnalyzersB;

namespace CsaHost
{
	public class HostForm : Form
	{
		private static readonly string[] s_palette = { "Red", "Blue", "Green", "Magenta", "DarkOrange", "Teal", "Brown", "Purple" };

		private CsaAnalyzer.CsaAnalyzer m_analyzer = new CsaAnalyzer.CsaAnalyzer();
		private Panel m_analyzerPanel = new Panel();
		private ToolStripMenuItem m_actionsMenu = new ToolStripMenuItem("Actions");
		private Timer m_playTimer = new Timer();
		private string[] m_channelNames;
		private List<float[]> m_scans = new List<float[]>();    // a value per channel, per scan
		private List<string> m_eventTexts = new List<string>(); // the event at each scan, or null
		private double m_sampleRate;
		private DateTime m_startTime = DateTime.Today;
		private uint m_position;
		private int m_epochScans;
		private Queue<string> m_events = new Queue<string>();

		[STAThread]
		public static int Main(string[] args)
		{
			HostForm form;
			try
			{
				if (args.Length != 2)
					throw new ArgumentException("usage: CsaHost.exe EXAM.csv RATE");
				form = new HostForm(args[0], Double.Parse(args[1], CultureInfo.InvariantCulture));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("CsaHost: " + e.Message);
				return 1;
			}
			Application.Run(form);
			return 0;
		}

		public HostForm(string examFile, double sampleRate)
		{
			ReadExam(examFile);
			m_sampleRate = sampleRate;
			// Plug-ins open their files (CsaHelp.rtf) from the working folder: the host's own.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

			Text = "CSA host - " + Path.GetFileName(examFile);
			ClientSize = new Size(900, 560);
			KeyPreview = true;
			MenuStrip menu = new MenuStrip();
			menu.Items.Add(m_actionsMenu);
			m_analyzerPanel.Dock = DockStyle.Fill;
			Controls.Add(m_analyzerPanel);
			Controls.Add(menu);
			MainMenuStrip = menu;
			m_playTimer.Tick += delegate { FeedBlock(); };

			m_analyzer.OnGetExamTechInfo += new EegAnalyzersB.Interfaces.OnGetExamTechInfoDelegate(GetExamTechInfo);
			m_analyzer.OnSetActionsList += new EegAnalyzersB.Interfaces.OnSetActionsListDelegate(SetActionsList);
			m_analyzer.OnStartPlay += new EegAnalyzersB.Interfaces.OnStartPlayDelegate(StartPlay);
			m_analyzer.OnStopPlay += delegate { m_playTimer.Stop(); };
			m_analyzer.OnGotoScan += delegate(uint scan) { m_position = scan; };
			m_analyzer.OnGetPosition += delegate(out uint scan, out double timeMsec)
			{
				scan = m_position;
				timeMsec = m_position * 1000.0 / m_sampleRate;
			};
			m_analyzer.OnGetNextEegEventReset += new EegAnalyzersB.Interfaces.OnGetNextEegEventResetDelegate(GetNextEegEventReset);
			m_analyzer.OnGetNextEegEvent += delegate(out string eventStringXml)
			{
				eventStringXml = m_events.Count > 0 ? m_events.Dequeue() : "";
			};
			m_analyzer.OnGiveFocusToClient += delegate { Activate(); };
			m_analyzer.OpenAnalyzer((int)m_analyzerPanel.Handle, (int)RunAnalyzerMode.RECORDED);
		}

		/// <summary>
		/// The first line names the channels; then a line per scan, a value per channel in uV and
		/// optionally the text of an event at that scan.
		/// </summary>
		private void ReadExam(string examFile)
		{
			string[] lines = File.ReadAllLines(examFile);
			if (lines.Length == 0)
				throw new FormatException(examFile + " is empty");
			m_channelNames = lines[0].Split(',');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] fields = lines[i].Split(',');
				if (fields.Length < m_channelNames.Length)
					throw new FormatException(String.Format("{0} line {1}: {2} values for {3} channels",
						examFile, i + 1, fields.Length, m_channelNames.Length));
				float[] values = new float[m_channelNames.Length];
				for (int channel = 0; channel < values.Length; channel++)
					values[channel] = Single.Parse(fields[channel], CultureInfo.InvariantCulture);
				m_scans.Add(values);
				m_eventTexts.Add(fields.Length > values.Length && fields[values.Length].Trim() != "" ? fields[values.Length].Trim() : null);
			}
		}

		private string ScanTime(long scan)
		{
			return XmlConvert.ToString(m_startTime.AddSeconds(scan / m_sampleRate), XmlDateTimeSerializationMode.RoundtripKind);
		}

		private void GetExamTechInfo(out string examTechInfoXmlString)
		{
			examTechInfoXmlString = String.Format("<ExamTechInfo SampleRate='{0}' StartTime='{1}'>",
				XmlConvert.ToString(m_sampleRate), ScanTime(0));
			for (int channel = 0; channel < m_channelNames.Length; channel++)
				examTechInfoXmlString += String.Format("<Channel Name='{0}' Color='{1}'/>",
					SecurityElement.Escape(m_channelNames[channel].Trim()), s_palette[channel % s_palette.Length]);
			examTechInfoXmlString += "</ExamTechInfo>";
		}

		/// <summary>
		/// Actions are separated by ';', a command from its scopes by ','; each command with each
		/// of its scopes becomes an item of the Actions menu.
		/// </summary>
		private void SetActionsList(string actions)
		{
			m_actionsMenu.DropDownItems.Clear();
			foreach (string action in actions.Split(';'))
			{
				string[] parts = action.Split(',');
				for (int scope = 1; scope < parts.Length; scope++)
				{
					string actionStr = parts[0] + "," + parts[scope];
					m_actionsMenu.DropDownItems.Add(parts[0] + " (" + parts[scope] + ")", null,
						delegate { m_analyzer.SetAction(actionStr); });
				}
			}
		}

		private void StartPlay(int nEpoch, short feedMode)
		{
			m_epochScans = nEpoch;
			if (feedMode == EegAnalyzer.FEED_PLAY)
			{
				m_playTimer.Interval = Math.Max(1, (int)(nEpoch * 1000 / m_sampleRate));
				m_playTimer.Start();
			}
			else if (feedMode == EegAnalyzer.FEED_STEP)
			{
				FeedBlock();
			}
			else
			{
				while (m_position < m_scans.Count)
					FeedBlock();
			}
		}

		private void FeedBlock()
		{
			int channelCount = m_channelNames.Length;
			int scanCount = Math.Min(m_epochScans, m_scans.Count - (int)m_position);
			if (scanCount > 0)
			{
				float[] data = new float[scanCount * channelCount];
				for (int scan = 0; scan < scanCount; scan++)
					m_scans[(int)m_position + scan].CopyTo(data, scan * channelCount);
				m_analyzer.FeedData(data.Length, data, m_position, m_position * 1000.0 / m_sampleRate);
				m_position += (uint)scanCount;
			}
			// At the end of the exam feeding stops, and so does the analyzer.
			if (m_position >= m_scans.Count)
			{
				m_playTimer.Stop();
				m_analyzer.StopAnalyzer();
			}
		}

		private void GetNextEegEventReset(string eventTypes, uint scanFrom, uint scanTo)
		{
			m_events.Clear();
			for (long scan = scanFrom; scan <= scanTo && scan < m_eventTexts.Count; scan++)
				if (m_eventTexts[(int)scan] != null)
					m_events.Enqueue(String.Format("<Event DateTime='{0}' Text='{1}'/>",
						ScanTime(scan), SecurityElement.Escape(m_eventTexts[(int)scan])));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F9 || e.KeyCode == Keys.F10)
			{
				m_analyzer.ProcessHotKey(e.KeyCode.ToString());
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}
	}
}
