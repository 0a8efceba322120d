using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EegAnalyzersB;

namespace CsaAnalyzer.Tests
{
	/// <summary>
	/// Plays the client's part: a host window whose panel the analyzer fills, an exam of two
	/// channels at 128 Hz, feeding what OnStartPlay asks for.
	/// </summary>
	public class TestClient : IDisposable
	{
		public const int Rate = 128;
		public static readonly DateTime Start = new DateTime(2026, 1, 1, 8, 0, 0);

		public CsaAnalyzer Analyzer = new CsaAnalyzer();
		public Form HostForm = new Form();
		public Panel HostPanel = new Panel();
		public string Actions;
		public int EpochScans;
		public short FeedMode = -1;
		public uint Position;
		public int ExamScans = 100 * Rate;
		public bool FocusGiven;
		public List<KeyValuePair<uint, string>> ExamEvents = new List<KeyValuePair<uint, string>>();
		// The values of a scan per channel in uV: by default 10 Hz of 20 uV and 5 Hz of 40 uV.
		public Func<uint, int, float> Signal = delegate(uint scan, int channel)
		{
			return (float)(channel == 0 ? 20 * Math.Sin(2 * Math.PI * 10 * scan / Rate) : 40 * Math.Sin(2 * Math.PI * 5 * scan / Rate));
		};
		private Queue<string> m_pendingEvents = new Queue<string>();

		public TestClient()
		{
			HostForm.ClientSize = new Size(640, 400);
			HostPanel.Dock = DockStyle.Fill;
			HostForm.Controls.Add(HostPanel);
			HostForm.Show();

			Analyzer.OnGetExamTechInfo += delegate(out string xml)
			{
				xml = "<ExamTechInfo SampleRate='" + Rate + "' StartTime='" + Start.ToString("s") + "'>"
					+ "<Channel Name='C3' Color='Red'/><Channel Name='C4' Color='Blue'/></ExamTechInfo>";
			};
			Analyzer.OnSetActionsList += delegate(string actions) { Actions = actions; };
			Analyzer.OnStartPlay += delegate(int nEpoch, short feedMode)
			{
				EpochScans = nEpoch;
				FeedMode = feedMode;
				if (feedMode == EegAnalyzer.FEED_STEP)
					Feed(nEpoch);
				else if (feedMode == EegAnalyzer.FEED_ALL)
					while (Position < ExamScans)
						Feed(Math.Min(nEpoch, ExamScans - (int)Position));
			};
			Analyzer.OnStopPlay += delegate { FeedMode = -1; };
			Analyzer.OnGotoScan += GotoScan;
			Analyzer.OnGetNextEegEventReset += delegate(string types, uint from, uint to)
			{
				m_pendingEvents.Clear();
				foreach (KeyValuePair<uint, string> ev in ExamEvents)
					if (ev.Key >= from && ev.Key <= to)
						m_pendingEvents.Enqueue(String.Format("<Event DateTime='{0:s}' Text='{1}'/>",
							Start.AddSeconds((double)ev.Key / Rate), ev.Value));
			};
			Analyzer.OnGetNextEegEvent += delegate(out string xml)
			{
				xml = m_pendingEvents.Count > 0 ? m_pendingEvents.Dequeue() : "";
			};
			Analyzer.OnGiveFocusToClient += delegate { FocusGiven = true; };
			Analyzer.OpenAnalyzer((int)HostPanel.Handle, (int)RunAnalyzerMode.RECORDED);
			Application.DoEvents();
		}

		public void GotoScan(uint scan)
		{
			Position = scan;
		}

		/// <summary>
		/// Feeds scanCount scans from the position; returns what FeedData returns.
		/// </summary>
		public int Feed(int scanCount)
		{
			float[] data = new float[scanCount * 2];
			for (int i = 0; i < data.Length; i++)
				data[i] = Signal((uint)(Position + i / 2), i % 2);
			int result = Analyzer.FeedData(data.Length, data, Position, Position * 1000.0 / Rate);
			if (result == 1)
				Position += (uint)scanCount;
			return result;
		}

		public CsaChannelBuffer Channel(int channel)
		{
			return Analyzer.CsaDataBuffer.CsaChannelBuffers[channel];
		}

		public Bitmap Image
		{
			get { return Analyzer.ScreenCsaImageBuilder.Bitmap; }
		}

		/// <summary>
		/// Counts the pixels of the colour within a channel's field of the CSA image, between two
		/// rows counted up from the bottom of the CSA area.
		/// </summary>
		public int CountPixels(Color color, int channel, int fromRowUp, int toRowUp)
		{
			Rectangle csa = Analyzer.ScreenCsaImageBuilder.CsaRectangle;
			int width = csa.Width / 2;
			return Count(Image, Rectangle.FromLTRB(csa.Left + width * channel, csa.Bottom - toRowUp,
				csa.Left + width * (channel + 1), csa.Bottom - fromRowUp + 1), delegate(Color pixel) { return pixel.ToArgb() == color.ToArgb(); });
		}

		/// <summary>
		/// Counts the pixels within the area, as far as it lies in the image, that match.
		/// </summary>
		public static int Count(Bitmap image, Rectangle area, Predicate<Color> match)
		{
			area.Intersect(new Rectangle(Point.Empty, image.Size));
			int count = 0;
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					count += match(image.GetPixel(x, y)) ? 1 : 0;
			return count;
		}

		public static bool Bluish(Color pixel)
		{
			return pixel.B - pixel.R > 100 && pixel.B - pixel.G > 100;
		}

		public void Dispose()
		{
			if (Analyzer.RunAnalyzerState == RunAnalyzerState.RUNNING)
				Analyzer.StopAnalyzer();
			HostForm.Dispose();
		}
	}
}
