/*
 * Computes a compressed spectral array (CSA) from EEG data and exposes it to a COM client. Each
 * FeedData call passes samples to the base class, redraws the EEG view and then runs DoCsa. Once
 * enough unreviewed data is buffered, DoCsa averages the next epoch, computes its power spectrum,
 * stores it and draws the new column on the screen panel. OpenAnalyzer must run first, because it
 * supplies the form and panel. A start from the STOPPED state then builds the matrix, result
 * buffer and image builder that DoCsa relies on. IRunAnalyzerEvents calls are forwarded to the
 * matching public events, with defaults for out parameters when nothing is subscribed.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EegAnalyzersB;
using EegAnalyzersB.Interfaces;

namespace CsaAnalyzer
{
	/// <summary>
	/// Derived class that implements the CSA Analyzer.
	/// </summary>

	[Guid("B3D8C26A-DB95-42f1-AC0A-60F534486D99")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("EegAnalyzersB.Interfaces.IRunAnalyzerEvents, EegAnalyzersB")]
	[ComVisible(true), ProgId("FenreLin.Analyzers.CsaAnalyzerB")]
	public class CsaAnalyzer : EegAnalyzer, IRunAnalyzerEvents
	{
		//-------------------------------------------------------------------------
		// Private member variables.
	    
		private CsaForm m_csaForm;
					
		/// <summary>
		/// Built on each start from STOPPED using the EEG buffer, epoch length and frequency range;
		/// holds the current epoch average and its spectrum, and the public setter can replace it.
		/// </summary>
		private CsaDataMatrix  m_csaDataMatrix;
		/// <summary>
		/// Collects each spectrum DoCsa computes; recreated on each start from STOPPED, so earlier
		/// results are dropped.
		/// </summary>
		private CsaDataBuffer m_csaDataBuffer;

		/// <summary>
		/// Taken from the form in OpenAnalyzer; may be null, in which case no screen image builder
		/// is created.
		/// </summary>
		private Panel m_screenCsaPanel;
		/// <summary>
		/// Stays null unless StartAnalyzer had a panel; DoCsa, DrawCsa and ScreenCsaSizeChanged
		/// return early while it is null.
		/// </summary>
		private CsaImageBuilder m_screenCsaImageBuilder;

		/// <summary>
		/// CurrentScan captured at the moment each spectrum is computed, so it marks the newest CSA
		/// column.
		/// </summary>
		private uint m_currentCsaScan;

		/// <summary>
		/// Reset to 0 only on a start from STOPPED, so pausing and resuming keeps counting.
		/// </summary>
		private int m_nCsaCalculated;

		private bool m_TrialStatusOK = false;

		//-------------------------------------------------------------------------
		// Public variables.

		public event OnGetExamTechInfoDelegate OnGetExamTechInfo;
		public event OnGetExamPatientInfoDelegate OnGetExamPatientInfo;
		public event OnGetPatientInfoDelegate OnGetPatientInfo;
		public event OnStartPlayDelegate OnStartPlay;
		public event OnStopPlayDelegate OnStopPlay;
		public event OnReadyForFeedDelegate OnReadyForFeed;
		public event OnGotoScanDelegate OnGotoScan;
		public event OnGetPositionDelegate OnGetPosition;
		public event OnSetEventsToFeedDelegate OnSetEventsToFeed;
		public event OnGiveFocusToClientDelegate OnGiveFocusToClient;
		public event OnSetActionsListDelegate OnSetActionsList;
		public event OnEegEventDetectedDelegate OnEegEventDetected;
		public event OnEegEventsDeleteDelegate OnEegEventsDelete;
		public event OnGetNextEegEventResetDelegate OnGetNextEegEventReset;
		public event OnGetNextEegEventDelegate OnGetNextEegEvent;
		public event OnGetSelectionScansDelegate OnGetSelectionScans;
		public event OnSetSelectionScansDelegate OnSetSelectionScans;
		public event OnSetupClientDelegate OnSetupClient;

		//=========================================================================
		// Implementation of IRunAnalyzerEvents

		void IRunAnalyzerEvents.OnGetExamTechInfo(
			out string examTechInfoXmlString)
		{
			// An out parameter must be assigned before returning, so the empty string is the
			// result whenever no handler is subscribed; the other out-style forwarders below
			// follow the same pattern.
			examTechInfoXmlString = "";
			if (OnGetExamTechInfo != null) OnGetExamTechInfo(out examTechInfoXmlString);
		}

		void IRunAnalyzerEvents.OnGetExamPatientInfo(
			out string examPatientInfoXmlString)
		{
			examPatientInfoXmlString = "";
			if (OnGetExamPatientInfo != null) OnGetExamPatientInfo(out examPatientInfoXmlString);
		}

		void IRunAnalyzerEvents.OnGetPatientInfo(
			out string patientInfoXmlString)
		{
			patientInfoXmlString = "";
			if (OnGetPatientInfo != null) OnGetPatientInfo(out patientInfoXmlString);
		}

		void IRunAnalyzerEvents.OnStartPlay(
			int nEpoch, short feedMode)
		{
			if (OnStartPlay != null) OnStartPlay(nEpoch, feedMode);
		}

		void IRunAnalyzerEvents.OnStopPlay()
		{
			if (OnStopPlay != null) OnStopPlay();
		}

		void IRunAnalyzerEvents.OnReadyForFeed()
		{
			if (OnReadyForFeed != null) OnReadyForFeed();
		}

		void IRunAnalyzerEvents.OnGotoScan(
			uint scan)
		{
			// Unlike the silent forwarders, a missing handler here shows a message box captioned
			// with the analyzer name.
			if (OnGotoScan != null)
				OnGotoScan(scan);
			else
				MessageBox.Show("OnGotoScan == null", Name);
		}

		void IRunAnalyzerEvents.OnGetPosition(
			out uint scan, out double timeMsec)
		{
			// These defaults remain if no handler is subscribed; MAXSCAN is the same value
			// StartAnalyzer treats as no start position.
			scan = MAXSCAN;
			timeMsec = Double.MaxValue;

			if (OnGetPosition != null)
				OnGetPosition(out scan, out timeMsec);
			else
				MessageBox.Show("OnGetPosition == null", Name);
		}
		
		void IRunAnalyzerEvents.OnSetEventsToFeed(
			string eventTypes)
		{
			if (OnSetEventsToFeed != null) OnSetEventsToFeed(eventTypes);
		}

		void IRunAnalyzerEvents.OnGiveFocusToClient()
		{
			if (OnGiveFocusToClient != null) OnGiveFocusToClient();
		}

		void IRunAnalyzerEvents.OnSetActionsList(
			string actions)
		{
			if (OnSetActionsList != null) OnSetActionsList(actions);
		}

		void IRunAnalyzerEvents.OnEegEventDetected(
			string eventXml)
		{
			if (OnEegEventDetected != null) OnEegEventDetected(eventXml);
		}

		void IRunAnalyzerEvents.OnEegEventsDelete(
			string eventTypes, uint scanFrom, uint scanTo)
		{
			if (OnEegEventsDelete != null) OnEegEventsDelete(eventTypes, scanFrom, scanTo);
		}

		void IRunAnalyzerEvents.OnGetNextEegEventReset(
			string eventTypes, uint scanFrom, uint scanTo)
		{
			if (OnGetNextEegEventReset != null)	OnGetNextEegEventReset(eventTypes, scanFrom, scanTo);
		}

		void IRunAnalyzerEvents.OnGetNextEegEvent(
			out string eventStringXml)
		{
			eventStringXml = "";
			if (OnGetNextEegEvent != null) OnGetNextEegEvent(out eventStringXml);
		}

		void IRunAnalyzerEvents.OnGetSelectionScans(
			out string selectionScansStr)
		{
			selectionScansStr = "";
			if (OnGetSelectionScans != null) OnGetSelectionScans(out selectionScansStr);
		}

		void IRunAnalyzerEvents.OnSetSelectionScans(
			string selectionScansStr)
		{
			if (OnSetSelectionScans != null) OnSetSelectionScans(selectionScansStr);
		}

		void IRunAnalyzerEvents.OnSetupClient(
			string setupStr)
		{
			if (OnSetupClient != null) OnSetupClient(setupStr);
		}

		//-------------------------------------------------------------------------
		// Public properties

		public CsaDataMatrix CsaDataMatrix
		{
			get {return m_csaDataMatrix;}
			set {m_csaDataMatrix = value;}
		}

		public CsaDataBuffer CsaDataBuffer
		{
			get {return m_csaDataBuffer;}
		}

		public CsaImageBuilder ScreenCsaImageBuilder
		{
			get {return m_screenCsaImageBuilder;}
		}

		public uint CurrentCsaScan
		{
			get {return m_currentCsaScan;}
		}

		public int CsaCalculatedCount
		{
			get {return m_nCsaCalculated;}
		}

		/// <summary>
		/// Epoch length and frequency range are read only when a run starts from STOPPED, so
		/// changes take effect at the next fresh start.
		/// </summary>
		internal int m_epochLengthSec = 2;
		internal int m_freqRangeHz = 30;
		internal float m_highFreqBoost = 0F;
		internal float m_gain = 1F;

		internal CsaMode m_csaMode;
		internal DsaColors m_dsaColors;

		internal bool m_autoPrintOn = false;
		internal int m_autoPrintIntervalMin = 10;

		internal bool m_spectralEdgeShow = true;
		internal SpectralEdgeMode m_spectralEdgeMode;
		/// <summary>
		/// A double initialised from a float literal; 95 is exactly representable, so no precision
		/// is lost.
		/// </summary>
		internal double m_spectralEdgePercent = 95F;
	   
		internal bool m_artifactRejectionOn = false;
		internal int m_artifactRejectionTraces = 20;

		//-------------------------------------------------------------------------
		// Constructor

		public CsaAnalyzer() : base()
		{
			//--------------------------------------------------
			//  The name that appears in the client window caption
			//  and the options configuration selection list.
			//--------------------------------------------------
			Name = "CSA Analyzer";
			//--------------------------------------------------
			// This analyzer supports control from a client program.
			//--------------------------------------------------
			m_iRunAnalyzerEvents = this;
		}
	    
		//-------------------------------------------------------------------------
		// Public methods from EegAnalyzer class.

		public override int OpenAnalyzer(int hWnd, int mode)
		{
			m_TrialStatusOK = true;

			//--------------------------------------------------
			// Create the main form for this analyzer.
			// Set its Analyzer to this.
			// Set m_mainForm to the created main form.
			// Get the needed panels from your form.
			//--------------------------------------------------

			m_csaForm = new CsaForm(this);
			m_mainForm = m_csaForm;
			m_csaForm.Analyzer = this;
			// StartAnalyzer needs this panel to build the screen image builder, so OpenAnalyzer
			// must come first.
			m_screenCsaPanel = m_csaForm.CsaPanel;

			// Semicolons separate actions and commas separate an action name from its options;
			// SetAction keeps only the text before the first comma.
			if (OnSetActionsList != null)
				OnSetActionsList("Run CSA,WholeExam;Step CSA,Selections,WholeExam");

			return base.OpenAnalyzer(hWnd, mode);
		}

		public override int FeedData(
			int numberOfArrayElements, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] float[] dataArray, 
			uint scanNumber, double timeMsec)
		{
			// A zero result from the base class stops here, so no drawing or analysis happens for
			// rejected data.
			int result = base.FeedData(numberOfArrayElements, dataArray, scanNumber, timeMsec);
			if (result == 0)
				return 0;

			//--------------------------------------------------
			// Draw in the EEG display.
			//--------------------------------------------------
			if (m_csaForm.EegControl != null)
				m_csaForm.EegControl.DrawEeg();

			//--------------------------------------------------
			// Do the analysis calculation.
			//--------------------------------------------------
			return DoCsa();
		}

		public override int StartAnalyzer()
		{
			//--------------------------------------------------
			// MoveToMarker if we are starting at a particular scan.
			//--------------------------------------------------
			if (CurrentScan != MAXSCAN && AnalyzerMode == RunAnalyzerMode.RECORDED && OnGotoScan != null)
				OnGotoScan(CurrentScan);

			//--------------------------------------------------------
			// Create a new analysis buffer if needed.
			//--------------------------------------------------------
			CreateEegBufferIfNeeded(m_epochLengthSec);

			//--------------------------------------------------
			// Starting from stopped state;
			// Reset everything and reinitialize for a new run.
			//--------------------------------------------------
			if (RunAnalyzerState == RunAnalyzerState.STOPPED)
			{
				// Only a fresh start resets the EEG view and rebuilds the analysis objects;
				// resuming from another state keeps them, so the plot continues.
				if (m_csaForm.EegControl != null)
					m_csaForm.EegControl.Reset(EegBuffer);

				m_nCsaCalculated = 0;

				m_csaDataMatrix = new CsaDataMatrix(
					m_eegBuffer, m_examTechInfo,
					0, m_epochLengthSec, m_freqRangeHz, true);

				m_csaDataBuffer = new CsaDataBuffer(
					m_eegBuffer, m_examTechInfo, 100);

				// Without a screen panel no image builder is created, so DoCsa, DrawCsa and
				// ScreenCsaSizeChanged draw nothing.
				if (m_screenCsaPanel != null)
				{
					m_screenCsaImageBuilder = new CsaImageBuilder(
						this, m_screenCsaPanel);
					m_screenCsaImageBuilder.DrawLabels();
					m_screenCsaPanel.Invalidate(
						m_screenCsaImageBuilder.LabelsRectangle);
				}
			}

			// Any nonzero base result is normalised to 1.
			int result = base.StartAnalyzer();
			if (result == 0)
				return 0;
			return 1;
		}

		public override int StopAnalyzer()
		{
			return base.StopAnalyzer();
		}

		public override int ProcessHotKey(string hotKeyString)
		{
			// Matching is exact and case-sensitive; handled keys return 1 and any other key
			// returns 0 so the caller can process it.
			if (hotKeyString.CompareTo("F9") == 0)
			{
				StepClick();
			}
			else if (hotKeyString.CompareTo("F10") == 0)
			{
				// F10 toggles between running and stopped.
				if (RunAnalyzerState == RunAnalyzerState.RUNNING)
					StopPlayClick();
				else
					StartPlayClick();
			}
			else
			{
				return 0;
			}
			return 1;			
		}

		public override int SetAction(string actionStr)
		{
			string commandString;

			// actionStr must contain a comma: without one IndexOf gives -1 and Substring throws.
			// For example, "Step CSA,Selections" yields "Step CSA".
			commandString = actionStr.Substring(0, actionStr.IndexOf(","));

			if (commandString.CompareTo("Run CSA") == 0)
			{
				RunClick();
			}
			else if (commandString.CompareTo("Step CSA") == 0)
			{
				StepClick();
			}
		
			// Unrecognised commands are ignored but still report 1.
			return 1;
		}

		public override void SetupClick()
		{
			CsaOptions  options = new CsaOptions(this);

			OptionsDialog dialog = new OptionsDialog(
				this, RunAnalyzerState, OptionsDialogMode.REVIEW);

			OptionsNode node = new OptionsNode(options);
			dialog.AddLeafNode(node);

			dialog.ShowDialog(m_csaForm);
			// Settings are applied only when the dialog closes with OK; both the dialog and the
			// options page are disposed in every case.
			if (dialog.DialogResult == DialogResult.OK)
				dialog.Apply();
			dialog.Dispose();
			options.Dispose();
		}

		public override void HelpClick()
		{
			// The help file is named by a relative path.
			WinApi.StartProcess("wordpad.exe", "CsaHelp.rtf", false);
		}

		//-------------------------------------------------------------------------
		// CSA specific methods without a counterpart in the EegAnalyzer class.

		private int DoCsa()
		{
			//------------------------------------------------------
			// Don't do the calculation unless enough data is available.
			//------------------------------------------------------
			if (m_eegBuffer.GetNonReviewedDataAmountSec()
				< m_csaDataMatrix.NumberOfSecondsForFFT)
				return 1;

			// Reaching this point means at least NumberOfSecondsForFFT seconds of unreviewed data
			// exist. For example, with 1.5 s buffered and a 2 s requirement, the method returns 1
			// above and waits for more feeds. Either way it returns 1, so FeedData reports
			// success.
			m_currentCsaScan = CurrentScan;

			// The order matters: the spectrum is computed from the freshly extracted average, and
			// the buffer then records that finished spectrum.
			m_csaDataMatrix.ExtractNextDataAverage();
			m_csaDataMatrix.CalculatePowerSpectrum(false);
			m_csaDataBuffer.AddAnalysisResult(m_csaDataMatrix);
			m_nCsaCalculated += 1;

			// Without a screen builder the result is still stored and counted, only not drawn.
			if (m_screenCsaImageBuilder == null)
				return 1;
			m_screenCsaImageBuilder.DrawNextCsa();
			// Only the CSA area is repainted; the labels drawn at start stay untouched.
			m_screenCsaPanel.Invalidate(m_screenCsaImageBuilder.CsaRectangle);

			return 1;
		}

		protected override void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Printing uses its own builder sized to the page margins, so the screen builder and
			// its bitmap are unaffected.
			CsaImageBuilder imageBuilder = new CsaImageBuilder(
				this, e.Graphics, e.MarginBounds);

			imageBuilder.DrawLabels();
			imageBuilder.DrawAllCsa();

			// The built bitmap is placed at the page origin.
			e.Graphics.DrawImage(imageBuilder.Bitmap, 0, 0);
		}

		//-------------------------------------------------------------------------
		// Screens Related.

		public void DrawCsa()
		{
			if (m_screenCsaImageBuilder == null)
				return;
			// Redraws every stored result, not just the newest, then repaints the CSA area.
			m_screenCsaImageBuilder.DrawAllCsa();
			m_screenCsaPanel.Invalidate(m_screenCsaImageBuilder.CsaRectangle);
		}

		public void ScreenCsaSizeChanged(Panel panel)
		{
			if (m_screenCsaImageBuilder == null)
				return;

			// The temporary Graphics is needed only for Resize and is disposed right after it.
			Graphics g = Graphics.FromHwnd(panel.Handle);
			m_screenCsaImageBuilder.Resize(panel.Size, g);
			g.Dispose();

			// After a resize, labels, all CSA columns and events are redrawn, and the whole panel
			// is invalidated rather than one rectangle.
			m_screenCsaImageBuilder.DrawLabelsCsaAndEvents();
			panel.Invalidate();
		}
	}//End of class CsaAnalyzer

	/// <summary>
	/// Held in m_dsaColors, which has no initialiser and so starts as Hot (0).
	/// </summary>
	internal enum DsaColors
	{
		Hot = 0,
		Cold = 1,
		ReverseHot = 2,
		ReverseCold = 3,
	};

	/// <summary>
	/// Held in m_csaMode, which starts as Csa (0) since it has no initialiser.
	/// </summary>
	internal enum CsaMode
	{
		Csa = 0, 
		Dsa = 1, 
		Both = 2,
	};

	/// <summary>
	/// Held in m_spectralEdgeMode, which starts as Boxes (0); it works alongside the
	/// m_spectralEdgeShow flag and m_spectralEdgePercent.
	/// </summary>
	internal enum SpectralEdgeMode
	{
		Boxes = 0, 
		Lines = 1,
	};
}//End of namespace CsaAnalyzer
