// Stand-in for the host's analyzer SDK (EegAnalyzersB): the interface through which an analyzer
// asks its client, and the delegates of the analyzer's events.
namespace EegAnalyzersB.Interfaces
{
	public interface IRunAnalyzerEvents
	{
		void OnGetExamTechInfo(out string examTechInfoXmlString);
		void OnGetExamPatientInfo(out string examPatientInfoXmlString);
		void OnGetPatientInfo(out string patientInfoXmlString);
		void OnStartPlay(int nEpoch, short feedMode);
		void OnStopPlay();
		void OnReadyForFeed();
		void OnGotoScan(uint scan);
		void OnGetPosition(out uint scan, out double timeMsec);
		void OnSetEventsToFeed(string eventTypes);
		void OnGiveFocusToClient();
		void OnSetActionsList(string actions);
		void OnEegEventDetected(string eventXml);
		void OnEegEventsDelete(string eventTypes, uint scanFrom, uint scanTo);
		void OnGetNextEegEventReset(string eventTypes, uint scanFrom, uint scanTo);
		void OnGetNextEegEvent(out string eventStringXml);
		void OnGetSelectionScans(out string selectionScansStr);
		void OnSetSelectionScans(string selectionScansStr);
		void OnSetupClient(string setupStr);
	}

	public delegate void OnGetExamTechInfoDelegate(out string examTechInfoXmlString);
	public delegate void OnGetExamPatientInfoDelegate(out string examPatientInfoXmlString);
	public delegate void OnGetPatientInfoDelegate(out string patientInfoXmlString);
	public delegate void OnStartPlayDelegate(int nEpoch, short feedMode);
	public delegate void OnStopPlayDelegate();
	public delegate void OnReadyForFeedDelegate();
	public delegate void OnGotoScanDelegate(uint scan);
	public delegate void OnGetPositionDelegate(out uint scan, out double timeMsec);
	public delegate void OnSetEventsToFeedDelegate(string eventTypes);
	public delegate void OnGiveFocusToClientDelegate();
	public delegate void OnSetActionsListDelegate(string actions);
	public delegate void OnEegEventDetectedDelegate(string eventXml);
	public delegate void OnEegEventsDeleteDelegate(string eventTypes, uint scanFrom, uint scanTo);
	public delegate void OnGetNextEegEventResetDelegate(string eventTypes, uint scanFrom, uint scanTo);
	public delegate void OnGetNextEegEventDelegate(out string eventStringXml);
	public delegate void OnGetSelectionScansDelegate(out string selectionScansStr);
	public delegate void OnSetSelectionScansDelegate(string selectionScansStr);
	public delegate void OnSetupClientDelegate(string setupStr);
}
