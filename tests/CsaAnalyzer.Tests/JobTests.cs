/*
 * Drives the CSA analyzer through each job a user does, with TestClient as the host. Each test
 * builds a fresh client, which opens the analyzer in a panel and answers its callbacks by feeding
 * a synthetic two-channel signal. The test then calls the click, key or action entry points and
 * checks the feed mode, the number of calculated spectra, the stored spectra and pixels counted in
 * the drawn image. Setup answers the options dialog from a WinForms timer, and MouseUp raises the
 * protected mouse-up handler through reflection. The fixture runs on an STA thread, which WinForms
 * forms and dialogs require.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EegAnalyzersB;
using NUnit.Framework;

namespace CsaAnalyzer.Tests
{
	/// <summary>
	/// One test for each thing a user does with the analyzer, the test playing the client.
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class JobTests
	{
		[Test]
		public void OpenShowsTheFormInTheHostAndGivesTheActions()
		{
			using (TestClient client = new TestClient())
			{
				// The analyzer's form is the first control the host panel holds once OpenAnalyzer
				// has run in the client's constructor.
				Form form = (Form)client.HostPanel.Controls[0];
				Assert.That(form, Is.InstanceOf<CsaForm>());
				Assert.That(form.Visible && form.Dock == DockStyle.Fill, Is.True);
				Assert.That(form.Controls.Find("textBoxHelp", false)[0].Visible, Is.True);
				Assert.That(((CsaForm)form).EegControl.Visible, Is.False);
				Assert.That(client.Analyzer.RunToolbar.ButtonPrint.Visible, Is.False);
				Assert.That(client.Analyzer.RunToolbar.ButtonPrintPreview.Visible, Is.False);
				// The actions string the analyzer offers comes to the client through
				// OnSetActionsList and is stored unchanged in Actions.
				Assert.That(client.Actions, Is.EqualTo("Run CSA,WholeExam;Step CSA,Selections,WholeExam"));
			}
		}

		[Test]
		public void PlayDrawsASpectrumPerEpochAndStopEndsTheRun()
		{
			using (TestClient client = new TestClient())
			{
				// Starting play makes the client record the epoch size, 2 s of 128 Hz = 256 scans,
				// together with the play feed mode.
				client.Analyzer.StartPlayClick();
				Assert.That(client.FeedMode, Is.EqualTo(EegAnalyzer.FEED_PLAY));
				Assert.That(client.EpochScans, Is.EqualTo(2 * TestClient.Rate));
				// Six blocks of 64 scans make 384 scans, one whole 256-scan epoch. The next 256
				// and 266 scans bring the total to 906, three whole epochs, so the count becomes
				// 3.
				for (int block = 0; block < 6; block++)
					client.Feed(TestClient.Rate / 2);
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(1));
				client.Feed(2 * TestClient.Rate);
				client.Feed(2 * TestClient.Rate + 10);
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(3));

				// The newest spectrum peaks at 10 Hz (bin 20 of 0.5 Hz) on C3 and 5 Hz on C4.
				float[] c3 = client.Channel(0).GetPowerSpectrum(-1);
				float[] c4 = client.Channel(1).GetPowerSpectrum(-1);
				// 61 bins of 0.5 Hz span 0 to 30 Hz, so bin 20 is 10 Hz and bin 10 is 5 Hz.
				Assert.That(c3.Length, Is.EqualTo(61));
				Assert.That(Array.IndexOf(c3, Max(c3)), Is.EqualTo(20));
				Assert.That(Array.IndexOf(c4, Max(c4)), Is.EqualTo(10));

				// A trace in each channel's colour at the bottom, the oldest two steps higher.
				Assert.That(client.CountPixels(Color.Red, 0, 0, 3), Is.GreaterThan(20));
				Assert.That(client.CountPixels(Color.Blue, 1, 0, 3), Is.GreaterThan(20));
				Assert.That(client.CountPixels(Color.Red, 0, 12, 12), Is.GreaterThan(20));
				Assert.That(client.CountPixels(Color.Red, 0, 34, 100), Is.EqualTo(0));
				Assert.That(client.CountPixels(Color.Red, 1, 0, 100), Is.EqualTo(0));

				// Stopping sets the client's feed mode back to -1 through OnStopPlay. The play
				// that follows starts from empty, with no count, no spectrum and no red pixels.
				client.Analyzer.StopPlayClick();
				Assert.That(client.FeedMode, Is.EqualTo(-1));
				Assert.That(client.Analyzer.RunAnalyzerState, Is.EqualTo(RunAnalyzerState.STOPPED));
				client.Analyzer.StartPlayClick();
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(0));
				Assert.That(client.Channel(0).GetPowerSpectrum(-1), Is.Null);
				Assert.That(client.CountPixels(Color.Red, 0, 0, 100), Is.EqualTo(0));
			}
		}

		[Test]
		public void StepAddsOneEpochByKeyButtonAndAction()
		{
			using (TestClient client = new TestClient())
			{
				// F9 returns 1 and asks for a step. The client's FEED_STEP branch feeds exactly
				// one epoch, so the count rises by one.
				Assert.That(client.Analyzer.ProcessHotKey("F9"), Is.EqualTo(1));
				Assert.That(client.FeedMode, Is.EqualTo(EegAnalyzer.FEED_STEP));
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(1));
				client.Analyzer.StepClick();
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(2));
				Assert.That(client.Analyzer.SetAction("Step CSA,WholeExam"), Is.EqualTo(1));
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(3));
				// Three steps of 256 scans move the client to 768 scans, which is 6 * Rate.
				Assert.That(client.Position, Is.EqualTo(6 * TestClient.Rate));
				// A client that does not move to a scan still steps.
				client.Analyzer.OnGotoScan -= client.GotoScan;
				client.Analyzer.StepClick();
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(4));
			}
		}

		[Test]
		public void RunAnalysesTheWholeExamAndOtherActionsAndKeysAreIgnored()
		{
			using (TestClient client = new TestClient())
			{
				// The exam is 101 whole 256-scan epochs plus 128 scans. The client feeds
				// min(epoch, remaining) until the end, and the last half epoch yields no spectrum,
				// giving 101.
				client.ExamScans = 101 * 2 * TestClient.Rate + TestClient.Rate;
				Assert.That(client.Analyzer.SetAction("Run CSA,WholeExam"), Is.EqualTo(1));
				Assert.That(client.FeedMode, Is.EqualTo(EegAnalyzer.FEED_ALL));
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(101));
				// The buffer keeps the newest 100 spectra.
				Assert.That(client.Channel(1).GetPowerSpectrum(-100), Is.Not.Null);
				Assert.That(client.Channel(1).GetPowerSpectrum(-101), Is.Null);

				// The print action is accepted but neither feeds nor calculates. F5 returns 0,
				// leaving the count and the feed mode as they were.
				Assert.That(client.Analyzer.SetAction("Print CSA,WholeExam"), Is.EqualTo(1));
				Assert.That(client.Analyzer.ProcessHotKey("F5"), Is.EqualTo(0));
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(101));
				Assert.That(client.FeedMode, Is.EqualTo(EegAnalyzer.FEED_ALL));

				// F10 toggles the run: the first press stops it, and the second runs it again in
				// play mode.
				Assert.That(client.Analyzer.ProcessHotKey("F10"), Is.EqualTo(1));
				Assert.That(client.Analyzer.RunAnalyzerState, Is.EqualTo(RunAnalyzerState.STOPPED));
				Assert.That(client.Analyzer.ProcessHotKey("F10"), Is.EqualTo(1));
				Assert.That(client.Analyzer.RunAnalyzerState, Is.EqualTo(RunAnalyzerState.RUNNING));
				Assert.That(client.FeedMode, Is.EqualTo(EegAnalyzer.FEED_PLAY));
			}
		}

		[Test]
		public void EventsAreDrawnInTheEventsColumnAtTheirTime()
		{
			using (TestClient client = new TestClient())
			{
				// 3 s before the end of five 2 s epochs: 1.5 epochs, 9 pixel rows above the bottom.
				client.ExamEvents.Add(new KeyValuePair<uint, string>(7 * TestClient.Rate, "Eyes closed"));
				client.ExamScans = 10 * TestClient.Rate;
				client.Analyzer.RunClick();
				Assert.That(client.Analyzer.EegEvents.Events.Count, Is.EqualTo(1));

				Rectangle events = client.Analyzer.ScreenCsaImageBuilder.EventsRectangle;
				int eventRow = events.Bottom - 9;
				// Bluish pixels must appear within a few rows of the event's row, and none more
				// than 11 rows above it.
				Assert.That(TestClient.Count(client.Image, Rectangle.FromLTRB(events.Left, eventRow - 4, events.Right, eventRow + 5),
					TestClient.Bluish), Is.GreaterThan(10));
				Assert.That(TestClient.Count(client.Image, Rectangle.FromLTRB(events.Left, events.Top, events.Right, eventRow - 11),
					TestClient.Bluish), Is.EqualTo(0));
			}
		}

		[Test]
		public void SetupShowsTheSettingsAndOkAppliesThemWhileCancelDoesNot()
		{
			using (TestClient client = new TestClient())
			{
				client.Analyzer.StepClick();
				// At gain 1 the newest C3 trace peaks about 20 rows above its baseline.
				Assert.That(PeakHeight(client), Is.InRange(18, 22));

				// OK applies gain 2, a 4 s epoch and artifact rejection.
				Setup(client, delegate(Form dialog)
				{
					Assert.That(Find(dialog, "comboBoxGain").Text, Is.EqualTo("1"));
					Assert.That(Find(dialog, "comboBoxEpochLength").Text, Is.EqualTo("2"));
					Find(dialog, "comboBoxGain").Text = "2";
					Find(dialog, "comboBoxEpochLength").Text = "4";
					((CheckBox)Find(dialog, "checkBoxArtifactRejection")).Checked = true;
					dialog.AcceptButton.PerformClick();
				});
				// The gain acts on the traces drawn next; the epoch length from the next new run.
				client.Analyzer.DrawCsa();
				// Redrawing the stored spectra at gain 2 doubles the peak to about 40 rows.
				Assert.That(PeakHeight(client), Is.InRange(38, 42));
				client.Analyzer.StepClick();
				// This step continues the running exam, so the epoch stays 256 scans. Only after
				// stop does the new 4 s epoch, 512 scans, take effect.
				Assert.That(client.EpochScans, Is.EqualTo(2 * TestClient.Rate));
				client.Analyzer.StopPlayClick();
				client.Analyzer.StepClick();
				Assert.That(client.EpochScans, Is.EqualTo(4 * TestClient.Rate));
				// A 4 s epoch gives 0.25 Hz bins, so 0 to 30 Hz takes 121 of them.
				Assert.That(client.Channel(0).GetPowerSpectrum(-1).Length, Is.EqualTo(121));

				Setup(client, delegate(Form dialog)
				{
					Assert.That(((CheckBox)Find(dialog, "checkBoxArtifactRejection")).Checked, Is.True);
					Find(dialog, "comboBoxGain").Text = "5";
					// Cancel drops the gain of 5, as the next dialog still shows 2.
					dialog.CancelButton.PerformClick();
				});
				Setup(client, delegate(Form dialog)
				{
					Assert.That(Find(dialog, "comboBoxGain").Text, Is.EqualTo("2"));
					Find(dialog, "comboBoxGain").Text = "0";
					// A gain of 0 is accepted but reads back as 0.0001 in the next dialog.
					dialog.AcceptButton.PerformClick();
				});
				Setup(client, delegate(Form dialog)
				{
					Assert.That(Find(dialog, "comboBoxGain").Text, Is.EqualTo("0.0001"));
					// A gain that is not a number keeps the gain; the settings after it still apply.
					Find(dialog, "comboBoxGain").Text = "high";
					((CheckBox)Find(dialog, "checkBoxArtifactRejection")).Checked = false;
					dialog.AcceptButton.PerformClick();
				});
				Setup(client, delegate(Form dialog)
				{
					// The prior gain of 0.0001 survives the entry "high", while the unchecked
					// artifact rejection still took effect.
					Assert.That(Find(dialog, "comboBoxGain").Text, Is.EqualTo("0.0001"));
					Assert.That(((CheckBox)Find(dialog, "checkBoxArtifactRejection")).Checked, Is.False);
					dialog.CancelButton.PerformClick();
				});
			}
		}

		[Test]
		public void ArtifactRejectionDrawsATallEpochAsADashedBaseline()
		{
			using (TestClient client = new TestClient())
			{
				// 100 uV gives a power of 5000, a trace of 500 pixels: more than 20 traces of 6.
				client.Signal = delegate(uint scan, int channel) { return (float)(100 * Math.Sin(2 * Math.PI * 10 * scan / TestClient.Rate)); };
				SetArtifactRejection(client, true);
				client.Analyzer.StepClick();
				int width = client.Analyzer.ScreenCsaImageBuilder.CsaRectangle.Width / 2;
				// With rejection on, no red rises above row 0. Row 0 is only partly red, between a
				// quarter of the field and its width less 10, which gives the dashed baseline.
				Assert.That(client.CountPixels(Color.Red, 0, 1, 100), Is.EqualTo(0));
				Assert.That(client.CountPixels(Color.Red, 0, 0, 0), Is.InRange(width / 4, width - 10));

				// Turning rejection off and redrawing shows the stored tall spectrum rising above
				// row 20.
				SetArtifactRejection(client, false);
				client.Analyzer.DrawCsa();
				Assert.That(client.CountPixels(Color.Red, 0, 20, 100), Is.GreaterThan(50));
			}
		}

		[Test]
		public void HelpOpensTheHelpDocumentInWordPad()
		{
			// The help document must sit beside the analyzer's assembly and hold the given text.
			string output = Path.GetDirectoryName(typeof(CsaAnalyzer).Assembly.Location);
			Assert.That(File.ReadAllText(Path.Combine(output, "CsaHelp.rtf")), Does.Contain("Right panel shows the CSA"));

			// A WordPad that copies the document it is given.
			string folder = Path.Combine(Path.GetTempPath(), "csa-help-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			string wordPad = Path.Combine(folder, "wordpad.exe");
			// A shell script named wordpad.exe copies its first argument into the folder. The ':'
			// PATH separator and chmod call for a Unix-like host.
			File.WriteAllText(wordPad, "#!/bin/sh\ncp \"$1\" " + folder + "/opened.rtf\n");
			Process.Start("chmod", "+x " + wordPad).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			string directory = Environment.CurrentDirectory;
			try
			{
				// Putting the folder first on PATH makes the script the wordpad that is found. The
				// click runs from the output folder, where CsaHelp.rtf lies.
				Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
				Environment.CurrentDirectory = output;
				using (TestClient client = new TestClient())
					client.Analyzer.HelpClick();
				string opened = Path.Combine(folder, "opened.rtf");
				// The copy happens in another process, so the test polls every 50 ms for up to 5
				// s.
				for (int wait = 0; wait < 100 && !File.Exists(opened); wait++)
					Thread.Sleep(50);
				Assert.That(File.ReadAllText(opened), Does.Contain("Setup options"));
			}
			finally
			{
				// PATH, the working directory and the temporary folder are restored and removed
				// even when an assertion fails.
				Environment.SetEnvironmentVariable("PATH", path);
				Environment.CurrentDirectory = directory;
				Directory.Delete(folder, true);
			}
		}

		[Test]
		public void ClicksSwitchBetweenHelpAndEegAndTheSplitterGivesTheFocusBack()
		{
			using (TestClient client = new TestClient())
			{
				Form form = (Form)client.HostPanel.Controls[0];
				Control help = form.Controls.Find("textBoxHelp", false)[0];
				Control eeg = ((CsaForm)form).EegControl;
				// A mouse-up on the help text shows the EEG view, and one on the EEG view shows
				// the help. Neither hands focus to the client; only a mouse-up on the splitter
				// raises OnGiveFocusToClient.
				MouseUp(help);
				Assert.That(!help.Visible && eeg.Visible, Is.True);
				MouseUp(eeg);
				Assert.That(help.Visible && !eeg.Visible, Is.True);
				Assert.That(client.FocusGiven, Is.False);
				MouseUp(form.Controls.Find("splitter1", false)[0]);
				Assert.That(client.FocusGiven, Is.True);
			}
		}

		[Test]
		public void ResizeRedrawsEveryStoredTraceAtTheNewSize()
		{
			using (TestClient client = new TestClient())
			{
				client.ExamScans = 6 * TestClient.Rate;
				client.Analyzer.RunClick();
				int width = client.Analyzer.ScreenCsaImageBuilder.CsaRectangle.Width;
				Bitmap before = client.Image;
				// Resizing the host frees the old bitmap, so reading a pixel from it throws.
				client.HostForm.ClientSize = new Size(800, 500);
				// The old image was freed; then twice no room below the toolbar, as when minimized.
				Assert.Throws<ArgumentException>(delegate { before.GetPixel(0, 0); });
				// Heights of 10 leave no room below the toolbar. The resize back to 800 by 500
				// must still rebuild the image, and DoEvents lets the pending layout and paint
				// run.
				client.HostForm.ClientSize = new Size(640, 10);
				client.HostForm.ClientSize = new Size(600, 10);
				client.HostForm.ClientSize = new Size(800, 500);
				Application.DoEvents();
				Panel panel = ((CsaForm)client.HostPanel.Controls[0]).CsaPanel;
				Assert.That(client.Image.Size, Is.EqualTo(panel.Size));
				// Widening the host by 160 pixels widens the CSA area by the same 160.
				Assert.That(client.Analyzer.ScreenCsaImageBuilder.CsaRectangle.Width, Is.EqualTo(width + 160));
				// All three stored C4 traces, at rows 0, 6 and 12, are redrawn in blue.
				for (int trace = 0; trace < 3; trace++)
					Assert.That(client.CountPixels(Color.Blue, 1, trace * 6, trace * 6), Is.GreaterThan(50));
			}
		}

		[Test]
		public void PrintShowsEveryChannelTheLabelsAndTheEventsOnThePage()
		{
			using (TestClient client = new TestClient())
			{
				client.ExamScans = 4 * TestClient.Rate;
				client.ExamEvents.Add(new KeyValuePair<uint, string>(2 * TestClient.Rate, "Eyes closed"));
				client.Analyzer.RunClick();
				// PreviewPrintController renders the printed page into an image that the test can
				// read.
				PreviewPrintController preview = new PreviewPrintController();
				client.Analyzer.PrintDocument.PrintController = preview;
				client.Analyzer.PrintDocument.Print();
				Bitmap page = (Bitmap)preview.GetPreviewPageInfo()[0].Image;
				PageSettings settings = client.Analyzer.PrintDocument.DefaultPageSettings;
				// The printable area is the paper size less the four margins.
				Rectangle margins = new Rectangle(settings.Margins.Left, settings.Margins.Top,
					settings.PaperSize.Width - settings.Margins.Left - settings.Margins.Right,
					settings.PaperSize.Height - settings.Margins.Top - settings.Margins.Bottom);
				// The right end of the last channel, the labels under the right half and the event.
				Assert.That(TestClient.Count(page, Rectangle.FromLTRB(margins.Right - 100, margins.Bottom - 40, margins.Right, margins.Bottom),
					delegate(Color pixel) { return pixel.ToArgb() == Color.Blue.ToArgb(); }), Is.GreaterThan(20));
				Assert.That(TestClient.Count(page, Rectangle.FromLTRB(margins.Left + margins.Width / 2, margins.Bottom - 15, margins.Right, margins.Bottom),
					delegate(Color pixel) { return pixel.R + pixel.G + pixel.B < 200; }), Is.GreaterThan(5));
				Assert.That(TestClient.Count(page, new Rectangle(margins.Left, margins.Bottom - 60, 80, 60), TestClient.Bluish), Is.GreaterThan(10));
			}
		}

		private static float Max(float[] values)
		{
			// Reads values[0] first, so the array must not be empty.
			float max = values[0];
			foreach (float value in values)
				max = Math.Max(max, value);
			return max;
		}

		/// <summary>
		/// How high the newest C3 trace rises above its baseline.
		/// </summary>
		private static int PeakHeight(TestClient client)
		{
			int height = 0;
			// Climbs one row at a time while the row holds any red pixel; the first row without
			// red ends the climb.
			while (client.CountPixels(Color.Red, 0, height + 1, height + 1) > 0)
				height++;
			return height;
		}

		private static Control Find(Form dialog, string name)
		{
			// Searches child controls at every depth and takes the first match. A name that is
			// missing throws.
			return dialog.Controls.Find(name, true)[0];
		}

		private static void MouseUp(Control control)
		{
			// OnMouseUp is protected, so reflection invokes it to raise MouseUp as a left click at
			// (5, 5) would.
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
		}

		private static void SetArtifactRejection(TestClient client, bool on)
		{
			Setup(client, delegate(Form dialog)
			{
				((CheckBox)Find(dialog, "checkBoxArtifactRejection")).Checked = on;
				dialog.AcceptButton.PerformClick();
			});
		}

		/// <summary>
		/// Opens the options dialog through SetupClick and answers it once it shows.
		/// </summary>
		private static void Setup(TestClient client, Action<Form> answer)
		{
			// SetupClick blocks while the dialog is open, so a timer ticking in the dialog's
			// message loop finds the visible OptionsDialog. It stops before answering so the
			// answer runs only once. The answer must close the dialog for SetupClick to return.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = null;
				foreach (Form form in Application.OpenForms)
					if (form is OptionsDialog && form.Visible)
						dialog = form;
				if (dialog == null)
					return;
				timer.Stop();
				answer(dialog);
			};
			timer.Start();
			client.Analyzer.SetupClick();
			timer.Dispose();
		}
	}
}
