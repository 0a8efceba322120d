using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FenreLin.BData;

namespace CsaAnalyzer
{
	[ComVisible(false)]
	public class CsaImageBuilder
	{
		private Rectangle m_pictureRect = new Rectangle(); // in which the graphs are drawn

		private static int s_screenWidth = 0;
		private static int s_screenHeight = 0;

		private CsaAnalyzer m_csaAnalyzer;
		private CsaDataBuffer m_csaDataBuffer;
		private DataEvents m_eegEvents;

		private Font m_eventsFont = new Font("Times New Roman", 8);
		private SolidBrush m_eventsBrush = new SolidBrush(Color.Blue);
		private Font m_labelsFont = new Font("Arial", 8);
		private SolidBrush m_labelsBrush = new SolidBrush(Color.Black);
		
		private Rectangle m_scrollingRect;  // the rectangle in which the CSA information will be drawn
		private Rectangle m_csaRect;        // horizontal limits of changing graph + scrolling
		private Rectangle m_labelsRect;     // labels area
		private Rectangle m_eventsRect;     // events area
		private Rectangle m_eventsExRect;	// events area + labels at the bottom

		private int m_bitmapIndex;          // 0 or 1 depending on which image is current
		private Point[][] m_points;         // array of arrays of points used for drawing graphs
		private static double s_screenWidthMm;
		private static double s_screenHeightMm;
		private static double s_pixelsPerMm;
		private static int s_pixelsToScroll = 6;
		private static int s_gapBetweenChannelsInPixels = 6;
		private Color m_backgroundColor = Color.FromArgb(255, 255, 255, 204);
		private Color m_csaBackgroundColor = Color.White;
		private SolidBrush m_csaFillBrush = new SolidBrush(Color.White);
		private SolidBrush m_csaBackgroundBrush = new SolidBrush(Color.White);
		private SolidBrush m_backgroundBrush = new SolidBrush(Color.FromArgb(255, 255, 255, 204));

		// two Bitmaps and respective Graphics objects are needed because every new graph needs to be ploted on top of the previous
		// , which is not possible on a single bitmap where the new data would overwrite the old data.
		// we also need to scroll upwards which is optimized by redrawing from( (top + scrollAmount) to Bottom) of one bitmap to the second bitmap
		// , at the top of which the new CSA is eventually drawn. Then the two bitmaps are swapped and the first is drawn in the top left corner on
		// the surface of the window.
		private Bitmap[] m_bitmaps = new Bitmap[2];
		private Graphics[] m_graphics = new Graphics[2];

		public Rectangle CsaRectangle
		{
			get { return m_csaRect; }
		}

		public Rectangle LabelsRectangle
		{
			get { return m_labelsRect; }
		}

		public Rectangle EventsRectangle
		{
			get { return m_eventsRect; }
		}

		public Bitmap Bitmap
		{
			get { return m_bitmaps[m_bitmapIndex]; }
		}

		public static void SetupScreenSizes(Graphics g)
		{
			s_screenWidth = SystemInformation.PrimaryMonitorSize.Width;
			s_screenHeight = SystemInformation.PrimaryMonitorSize.Height;
			// This converts the primary monitor's pixel size to millimetres using the DPI of the
			// given Graphics.
			s_screenWidthMm = s_screenWidth / (g.DpiX / 25.4);	// 25.4 is the number of millimeters in an inch
			s_screenHeightMm = s_screenHeight / (g.DpiY / 25.4);
			s_pixelsPerMm = s_screenHeight / s_screenHeightMm;
		}

		public CsaImageBuilder(CsaAnalyzer csaAnalyzer, Panel panel)
		{
			Graphics panelGraphics = Graphics.FromHwnd(panel.Handle);
			m_bitmaps[0] = new Bitmap(panel.Size.Width, panel.Size.Height, panelGraphics);
			m_bitmaps[1] = new Bitmap(panel.Size.Width, panel.Size.Height, panelGraphics);
			// The panel's Graphics is only needed to match the bitmap format. The bitmaps get
			// their own Graphics objects.
			panelGraphics.Dispose();
			
			m_graphics[0] = Graphics.FromImage(m_bitmaps[0]);
			m_graphics[1] = Graphics.FromImage(m_bitmaps[1]);
			m_bitmapIndex = 0;
			m_pictureRect = Rectangle.Round(m_graphics[0].VisibleClipBounds);

			m_csaFillBrush = new SolidBrush(m_csaBackgroundColor);
			m_csaBackgroundBrush = new SolidBrush(m_csaBackgroundColor);
			m_backgroundBrush = new SolidBrush(m_backgroundColor);

			m_csaAnalyzer = csaAnalyzer;
			m_csaDataBuffer = csaAnalyzer.CsaDataBuffer;
			m_eegEvents = csaAnalyzer.EegEvents;
			// The scroll step is static and shared by all instances, so setting it here affects
			// every builder.
			s_pixelsToScroll = 6;

			SetupRegions();

			// Screen sizes are static and are measured only once, by the first panel-based
			// builder.
			if (s_screenWidth == 0)
			{
				SetupScreenSizes(m_graphics[0]);
			}
		}

		public CsaImageBuilder(CsaAnalyzer csaAnalyzer, Graphics graphics, Rectangle rect)
		{
			m_bitmaps[0] = new Bitmap(rect.Right, rect.Bottom, graphics);
			m_bitmaps[1] = new Bitmap(rect.Right, rect.Bottom, graphics);
			m_graphics[0] = Graphics.FromImage(m_bitmaps[0]);
			m_graphics[1] = Graphics.FromImage(m_bitmaps[1]);
			m_bitmapIndex = 0;
			m_pictureRect = rect;
			// Both back buffers are clipped to the given rectangle, so drawing stays inside it.
			m_graphics[0].SetClip(rect);
			m_graphics[1].SetClip(rect);

			m_csaAnalyzer = csaAnalyzer;
			m_csaDataBuffer = csaAnalyzer.CsaDataBuffer;
			m_eegEvents = csaAnalyzer.EegEvents;
			s_pixelsToScroll = 6;

			SetupRegions();
		}

		public void Resize(Size newSize, Graphics g)
		{
			// The old buffers are freed first; after a zero size they are null already. A zero or
			// negative size leaves them null. The drawing methods check for this null and return
			// early.
			if (m_graphics[0] != null)
			{
				m_graphics[0].Dispose();
				m_graphics[1].Dispose();
				m_bitmaps[0].Dispose();
				m_bitmaps[1].Dispose();
			}
			if (newSize.Width <= 0 || newSize.Height <= 0)
			{
				m_graphics[0] = null;
				m_graphics[1] = null;
				m_bitmaps[0] = null;
				m_bitmaps[1] = null;
				return;
			}
			m_bitmaps[0] = new Bitmap(newSize.Width, newSize.Height, g);
			m_bitmaps[1] = new Bitmap(newSize.Width, newSize.Height, g);
			m_graphics[0] = Graphics.FromImage(m_bitmaps[0]);
			m_graphics[1] = Graphics.FromImage(m_bitmaps[1]);
			m_pictureRect = Rectangle.Round(m_graphics[0].VisibleClipBounds);

			SetupRegions();
		}

		private void SetupRegions()
		{
			int eventsTextWidth, labelsTextHeight;

			eventsTextWidth = (int)m_graphics[0].MeasureString("Events template text", m_eventsFont).Width;

			labelsTextHeight = (int)m_graphics[0].MeasureString("Labels", m_labelsFont).Height;

			// The label strip at the bottom is exactly one line of label text high. The events
			// column is as wide as the sample text "Events template text".
			m_scrollingRect = new Rectangle(m_pictureRect.Left, m_pictureRect.Top, m_pictureRect.Width, m_pictureRect.Height - labelsTextHeight);
			m_eventsRect = new Rectangle(m_pictureRect.Left, m_pictureRect.Top, eventsTextWidth, m_pictureRect.Height - labelsTextHeight);
			m_eventsExRect = new Rectangle(m_pictureRect.Left, m_pictureRect.Top, eventsTextWidth, m_pictureRect.Height);
			// The CSA area begins one pixel to the right of the events column and ends just above
			// the label strip.
			m_csaRect = new Rectangle(m_eventsRect.Right + 1, m_pictureRect.Top, m_pictureRect.Width - m_eventsRect.Width, m_pictureRect.Height - labelsTextHeight);
			m_labelsRect = new Rectangle(m_pictureRect.Left + eventsTextWidth, m_csaRect.Bottom + 1, m_pictureRect.Width - eventsTextWidth, labelsTextHeight);
		}
	
		// Draws channel labels (names) at the bottom of CSA area
		public void DrawLabels()
		{
			if (m_graphics[m_bitmapIndex] == null)
				return;
			if (m_labelsRect.Width == 0 || m_labelsRect.Height == 0)
				return;

			// background
			m_graphics[m_bitmapIndex].FillRectangle(m_backgroundBrush, m_labelsRect);

			// labels 
			RectangleF clipRect = new RectangleF(0, m_labelsRect.Top, 0, m_labelsRect.Height);
			int channelCount = m_csaDataBuffer.CsaChannelBuffers.Length;
			for (int channelIndex = 0; channelIndex < channelCount; channelIndex++)
			{
				// get the label of current channel
				string label = m_csaDataBuffer.CsaChannelBuffers[channelIndex].Channel.name;
				
				// work out after how many pixels this label starts
				float fieldWidth = (float)m_labelsRect.Width / channelCount;
				float labelWidth = m_graphics[0].MeasureString(label, m_labelsFont).Width;
				float x1 = m_labelsRect.Left + fieldWidth * channelIndex;
				float x2 = x1 + (fieldWidth - labelWidth) / 2;
				if (x2 < x1)
					x2 = x1;	// we don't want to overlap neighbour channel labels

				// set clipping to only allow drawing the part of this particular label that lies
				// in this particular field				
				clipRect.X = x2;
				// The clip width leaves the channel gap free, so a long label cannot run into the
				// next field.
				clipRect.Width = fieldWidth - s_gapBetweenChannelsInPixels;
				m_graphics[m_bitmapIndex].SetClip(clipRect);
				
				// draw the clipped label
				m_graphics[m_bitmapIndex].DrawString(label, m_labelsFont, m_labelsBrush, x2, m_labelsRect.Top);
			}

			// set the final clip to draw into
			m_graphics[m_bitmapIndex].SetClip(m_pictureRect);
		}			
		
		// Allocates drawing point array, which needs to be big enough to cater for each channel which can have a different FreqStep
		//
		private void AllocateDrawingPoints()
		{
			// The arrays are sized only once. Later changes to the channel count or frequency
			// steps do not resize them.
			if (m_points != null)
				return;

			int channelCount = m_csaDataBuffer.CsaChannelBuffers.Length;
			m_points = new Point[channelCount][];
			for (int i = 0; i < channelCount; i++)
			{
				// The point count per channel comes from the frequency range divided by that
				// channel's frequency step. Two extra slots are added for the closing point.
				int numberOfPointsNeeded = (int)(m_csaAnalyzer.m_freqRangeHz / m_csaAnalyzer.CsaDataMatrix.FreqSteps[i]);
				m_points[i] = new Point[numberOfPointsNeeded + 2];
			}
		}
				
		private void FillCsaBackground(int bitmapIndex)
		{
			if (m_graphics[0] == null)
				return;

			int channelCount = m_csaDataBuffer.CsaChannelBuffers.Length;
			for (int channel = 0; channel < channelCount; channel++)
			{
				float channelWidth = (float)m_csaRect.Width / channelCount;
				int channelLeft = (int)(m_csaRect.Left + channelWidth * channel);
				int channelWidthInt = (int)(channelWidth - s_gapBetweenChannelsInPixels);
				m_graphics[bitmapIndex].FillRectangle(m_csaBackgroundBrush, channelLeft, m_csaRect.Top, channelWidthInt, m_csaRect.Height);
			}
		}

		// Draws all CSA traces that are already calculated. 
		// This is done when for example the CsaAnalyzer window is moved to foreground, while it was in background and the screen need to be repainted
		//
		public void DrawAllCsa()
		{
			if (m_graphics[0] == null)
				return;

			AllocateDrawingPoints();	// once only

			// Only as many traces as fit vertically at one scroll step each are redrawn, and never
			// more than have been calculated so far.
			int totalTracesThatWillFit = m_csaRect.Height / s_pixelsToScroll;
			if (m_csaAnalyzer.CsaCalculatedCount < totalTracesThatWillFit)
				totalTracesThatWillFit = m_csaAnalyzer.CsaCalculatedCount;

			FillCsaBackground(m_bitmapIndex);
			// Traces are drawn from oldest to newest. Each newer filled polygon then covers the
			// older ones above it.
			for (int offset = -totalTracesThatWillFit; offset <= -1; offset++)
			{
				DrawOneCsa(offset);
			}
			DrawEvents();
			DrawLabels();
		}


		public void DrawNextCsa()
		{
			if (m_graphics[0] == null)
				return;

			AllocateDrawingPoints();	// once only

			int channelCount = m_csaDataBuffer.CsaChannelBuffers.Length;
			// This toggles between bitmaps 0 and 1.
			int nextGraphicsIndex = (1 + m_bitmapIndex) % 2;
			for (int channel = 0; channel < channelCount; channel++)
			{
				float channelFieldWidth = (float)m_csaRect.Width / channelCount;
				int channelLeft = (int)(m_csaRect.Left + channelFieldWidth * channel);
				int channelWidthInt = (int)(channelFieldWidth - s_gapBetweenChannelsInPixels);
				m_graphics[nextGraphicsIndex].FillRectangle(m_csaBackgroundBrush, channelLeft, m_csaRect.Top, channelWidthInt, m_csaRect.Height);
				// This clears the label strip of the bitmap that is about to become the back
				// buffer. That stops old label pixels from being scrolled up into the CSA area.
				m_graphics[m_bitmapIndex].FillRectangle(m_csaBackgroundBrush, channelLeft, m_labelsRect.Top, channelWidthInt, m_labelsRect.Height);
			}

			// The current image is copied into the other bitmap, shifted up by one scroll step.
			// The bottom strip is left for the new trace.
			m_graphics[nextGraphicsIndex].DrawImageUnscaled(m_bitmaps[m_bitmapIndex], 0, -s_pixelsToScroll, m_bitmaps[m_bitmapIndex].Width, m_bitmaps[m_bitmapIndex].Height);
			// The swap must come before DrawOneCsa(-1), so the newest trace lands in the bitmap
			// that the Bitmap property now returns.
			m_bitmapIndex = nextGraphicsIndex;
			DrawOneCsa(-1);
			DrawEvents();
			DrawLabels();
		}

		// Draws a CSA line based on index which is an offset from the most recent CSA. -1 is just below it, -2 below -1 etc.
		//
		public void DrawOneCsa(int index)
		{
			// Trace index -1 sits on the bottom edge of the CSA area, and each older trace is
			// s_pixelsToScroll higher. With a step of 6, index -3 has its baseline at Bottom - 12.
			int bottomOfLastLine = m_csaRect.Bottom - (-index - 1) * s_pixelsToScroll;

			int channelCount = m_csaDataBuffer.CsaChannelBuffers.Length;
			for (int channel = 0; channel < channelCount; channel++)
			{
				float channelWidth = (float)m_csaRect.Width / channelCount;
				float channelLeft = m_csaRect.Left + channelWidth * channel;

				// get next to draw, linelength an array of points 
				CsaChannelBuffer csaChannelBuffer = m_csaDataBuffer.CsaChannelBuffers[channel];
				float[] line = csaChannelBuffer.GetPowerSpectrum(index);
				// A missing spectrum stops the whole trace, not just this channel. Channels after
				// this one are left undrawn for this row.
				if (line == null)
					return;
				// Each channel's array holds one point per frequency bin plus the closing point.
				// So freqPlus1Count is the number of bins that come from the spectrum.
				int freqPlus1Count = m_points[channel].Length - 1;
				// This spreads the bins across the channel width minus the gap. It needs at least
				// two bins, or the divisor is zero.
				double pixelsPerFreq = (channelWidth - s_gapBetweenChannelsInPixels) / (freqPlus1Count - 1);

				// work out points of polygon to be drawn that outline the graph's perimeter, and if the line should be dashed
				bool dashed = false;
				int j = 0;
				float linePixels;
				for (; j <= freqPlus1Count - 1; j++)
				{
					// The trace height is power / 10 * gain. If a trace would rise more than
					// m_artifactRejectionTraces scroll steps, the epoch is drawn as a dashed
					// baseline.
					linePixels = line[j] / 10 * m_csaAnalyzer.m_gain;
					if (m_csaAnalyzer.m_artifactRejectionOn 
						&& linePixels > (m_csaAnalyzer.m_artifactRejectionTraces * s_pixelsToScroll))
						dashed = true;
					m_points[channel][j].Y = bottomOfLastLine - (int)linePixels;
					m_points[channel][j].X = (int)(channelLeft + j * pixelsPerFreq);
				}

				// add last point just beyond the channel right border, at maximum y corresponding to the bottom of this CSA line
				m_points[channel][j].Y = bottomOfLastLine;
				m_points[channel][j].X = (int)(channelLeft + channelWidth - s_gapBetweenChannelsInPixels);

				// work out border pen, without specifying width
				Pen penBorder = new Pen(csaChannelBuffer.Channel.ChannelColor);

				// draw the polygon into the next offscreen bitmap which has just been cleared at the top
				if (dashed)
				{
					// draw flat dashed line					
					penBorder.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					m_graphics[m_bitmapIndex].DrawLine(penBorder, channelLeft, bottomOfLastLine, channelLeft + channelWidth - s_gapBetweenChannelsInPixels, bottomOfLastLine);
				}
				else
				{					
					// fill CSA background
					m_graphics[m_bitmapIndex].FillPolygon(m_csaFillBrush, m_points[channel]);
					// Draw CSA graph
					m_graphics[m_bitmapIndex].DrawLines(penBorder, m_points[channel]);
				}

				// discard pen
				penBorder.Dispose();
			}
		}

		public void DrawLabelsCsaAndEvents()
		{
			DrawLabels();
			DrawAllCsa();
		}

		private int CsaScanToPixel(ulong scan)
		{
			// One CSA epoch takes up s_pixelsToScroll pixel rows. This value is the number of EEG
			// scans per pixel row.
			double scansPerCsa = m_csaAnalyzer.m_epochLengthSec * m_csaAnalyzer.EegSampleRate / s_pixelsToScroll;
			double bottomScan = m_csaAnalyzer.CurrentCsaScan;
			// The bottom of the events area is the current CSA scan. The top lies one events-area
			// height of pixel rows earlier.
			double topScan = bottomScan - m_eventsRect.Height * scansPerCsa;
			return m_eventsRect.Top + (int)((scan - topScan) / (bottomScan - topScan) * m_eventsRect.Height);
		}

		private void DrawEvents()
		{
			if (m_graphics[m_bitmapIndex] == null)
				return;
			if (m_eventsRect.Width == 0 || m_eventsRect.Height == 0)
				return;

			// draw background of events area
			m_graphics[m_bitmapIndex].FillRectangle(m_backgroundBrush, m_eventsExRect);

			// impose clipping
			m_graphics[m_bitmapIndex].SetClip(m_eventsExRect);

			ulong scan;
			int pixel;
			float eventTextHeight;
			foreach (DataEvent ev in m_eegEvents.Events)
			{
				scan = (ulong)m_csaAnalyzer.EegBuffer.Clock.DateTimeToScan(ev.DateTime);
				pixel = CsaScanToPixel(scan);
				// Events that map outside the visible rows are skipped.
				if (pixel >= m_eventsRect.Top && pixel < m_eventsRect.Bottom)
				{
					eventTextHeight = m_graphics[m_bitmapIndex].MeasureString("H", m_eventsFont).Height;
					// The event text is centred vertically on the pixel row of its time.
					m_graphics[m_bitmapIndex].DrawString(ev.text, m_eventsFont, m_eventsBrush, m_eventsRect.Left, pixel - (int)(eventTextHeight/2));
				}
			}

			// set the final clip to draw into
			m_graphics[m_bitmapIndex].SetClip(m_pictureRect);
		}
	}
}
