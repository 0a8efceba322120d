/*
 * Provides a settings page that edits the public fields of one CsaAnalyzer: gain, frequency range,
 * high frequency boost, epoch length, CSA/DSA display mode, DSA colors, artifact rejection, auto
 * print and spectral edge. When the control loads, CsaOptions_Load copies the analyzer's current
 * values into the controls, and Apply later copies the controls back, so this control changes the
 * analyzer only through Apply. The three CheckedChanged handlers gray out or enable the inputs
 * that belong to each check box. Fixed-list boxes are read with Convert or Enum.Parse, while the
 * four editable boxes are read with TryParse.
 */
using System;
using System.Windows.Forms;

using EegAnalyzersB;

namespace CsaAnalyzer {
    /// <summary>
    /// Its Tag is "Csa" and its Load event runs CsaOptions_Load; both are set in
    /// InitializeComponent.
    /// </summary>
    public class CsaOptions : System.Windows.Forms.UserControl, IOptionsAppliable {
        private System.Windows.Forms.Label labelFreq;
        /// <summary>
        /// A drop-down list limited to 2, 4, 8 or 30, which Apply reads with Convert.ToInt32 and no
        /// parse check.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxEpochLength;
        private System.Windows.Forms.Label labelEpochLength;
        private System.Windows.Forms.ComboBox comboBoxFrequency;
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Sized 4 pixels tall in InitializeComponent, so it draws as a horizontal rule beside its
        /// label rather than as a container; the other group boxes are used the same way.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxSpecEdge;
        private System.Windows.Forms.Label labelSpecEdge;
        private System.Windows.Forms.CheckBox checkBoxSpecEdge;
        private System.Windows.Forms.ComboBox comboBoxSpecEdgeValue;
        private System.Windows.Forms.ComboBox comboBoxSpecEdgeMode;
        private System.Windows.Forms.Label labelSpecEdgeValue;
        private System.Windows.Forms.Label labelSpecEdgeMode;
        private System.Windows.Forms.GroupBox groupBoxPrint;
        private System.Windows.Forms.Label labelAutoPrintInterval;
        private System.Windows.Forms.ComboBox comboBoxAutoPrintInterval;
        private System.Windows.Forms.Label labelArtifact;
        private System.Windows.Forms.GroupBox groupBoxArtifact;
        private System.Windows.Forms.ComboBox comboBoxArtifactRejectionTraces;
        private System.Windows.Forms.Label labelAutoPrint;
        private System.Windows.Forms.CheckBox checkBoxArtifactRejection;
        private System.Windows.Forms.CheckBox checkBoxAutoPrint;
        private System.Windows.Forms.Label labelArtifactRejectionTraces;
        private System.Windows.Forms.Label labelHighFreqBoost;
        private System.Windows.Forms.ComboBox comboBoxHighFreqBoost;
        private System.Windows.Forms.Label labelGain;
        /// <summary>
        /// Editable, so besides the listed 0.1 to 10.0 the user can type any text; Apply falls back
        /// to the old gain and applies a floor.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxGain;
        private System.Windows.Forms.Label labelSettings;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.Label labelShowMode;
        private System.Windows.Forms.RadioButton radioButtonCsa;
        private System.Windows.Forms.RadioButton radioButtonDsa;
        private System.Windows.Forms.RadioButton radioButtonCsaDsa;
        private System.Windows.Forms.Label labelDsaColor;
        /// <summary>
        /// Load replaces the designer's string items with DsaColors values, so Apply can turn the
        /// selected text back into a DsaColors with Enum.Parse.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxDsaColors;

        /// <summary>
        /// The analyzer whose public fields Load reads and Apply writes; it is passed in, not
        /// created here.
        /// </summary>
        private CsaAnalyzer m_csaAnalyzer;

        public CsaOptions(CsaAnalyzer csaAnalyzer) {
            // InitializeComponent must run first because it creates the controls and hooks Load,
            // which reads m_csaAnalyzer only later, when the control loads.
            InitializeComponent();
            m_csaAnalyzer = csaAnalyzer;
        }

        /// <summary>
        /// The base call runs whether or not disposing is true; the container is released only when
        /// it is.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.comboBoxEpochLength = new System.Windows.Forms.ComboBox();
            this.labelEpochLength = new System.Windows.Forms.Label();
            this.labelFreq = new System.Windows.Forms.Label();
            this.comboBoxFrequency = new System.Windows.Forms.ComboBox();
            this.groupBoxSpecEdge = new System.Windows.Forms.GroupBox();
            this.labelSpecEdge = new System.Windows.Forms.Label();
            this.checkBoxSpecEdge = new System.Windows.Forms.CheckBox();
            this.comboBoxSpecEdgeValue = new System.Windows.Forms.ComboBox();
            this.comboBoxSpecEdgeMode = new System.Windows.Forms.ComboBox();
            this.labelSpecEdgeValue = new System.Windows.Forms.Label();
            this.labelSpecEdgeMode = new System.Windows.Forms.Label();
            this.groupBoxPrint = new System.Windows.Forms.GroupBox();
            this.labelAutoPrint = new System.Windows.Forms.Label();
            this.comboBoxAutoPrintInterval = new System.Windows.Forms.ComboBox();
            this.labelAutoPrintInterval = new System.Windows.Forms.Label();
            this.labelArtifact = new System.Windows.Forms.Label();
            this.groupBoxArtifact = new System.Windows.Forms.GroupBox();
            this.labelArtifactRejectionTraces = new System.Windows.Forms.Label();
            this.comboBoxArtifactRejectionTraces = new System.Windows.Forms.ComboBox();
            this.checkBoxArtifactRejection = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoPrint = new System.Windows.Forms.CheckBox();
            this.labelHighFreqBoost = new System.Windows.Forms.Label();
            this.comboBoxHighFreqBoost = new System.Windows.Forms.ComboBox();
            this.labelGain = new System.Windows.Forms.Label();
            this.comboBoxGain = new System.Windows.Forms.ComboBox();
            this.labelSettings = new System.Windows.Forms.Label();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.labelShowMode = new System.Windows.Forms.Label();
            this.radioButtonCsa = new System.Windows.Forms.RadioButton();
            this.radioButtonDsa = new System.Windows.Forms.RadioButton();
            this.radioButtonCsaDsa = new System.Windows.Forms.RadioButton();
            this.labelDsaColor = new System.Windows.Forms.Label();
            this.comboBoxDsaColors = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboBoxEpochLength
            // 
            this.comboBoxEpochLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEpochLength.Items.AddRange(new object[] {
                                                                     "2",
                                                                     "4",
                                                                     "8",
                                                                     "30"});
            this.comboBoxEpochLength.Location = new System.Drawing.Point(348, 40);
            this.comboBoxEpochLength.Name = "comboBoxEpochLength";
            this.comboBoxEpochLength.Size = new System.Drawing.Size(88, 21);
            this.comboBoxEpochLength.TabIndex = 0;
            // 
            // labelEpochLength
            // 
            this.labelEpochLength.Location = new System.Drawing.Point(344, 28);
            this.labelEpochLength.Name = "labelEpochLength";
            this.labelEpochLength.Size = new System.Drawing.Size(104, 12);
            this.labelEpochLength.TabIndex = 1;
            this.labelEpochLength.Text = "Epoch length (sec):";
            // 
            // labelFreq
            // 
            this.labelFreq.Location = new System.Drawing.Point(112, 28);
            this.labelFreq.Name = "labelFreq";
            this.labelFreq.Size = new System.Drawing.Size(120, 12);
            this.labelFreq.TabIndex = 2;
            this.labelFreq.Text = "Frequency range (Hz):";
            // 
            // comboBoxFrequency
            // 
            this.comboBoxFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFrequency.Items.AddRange(new object[] {
                                                                   "15",
                                                                   "30"});
            this.comboBoxFrequency.Location = new System.Drawing.Point(116, 40);
            this.comboBoxFrequency.Name = "comboBoxFrequency";
            this.comboBoxFrequency.Size = new System.Drawing.Size(88, 21);
            this.comboBoxFrequency.TabIndex = 3;
            // 
            // groupBoxSpecEdge
            // 
            this.groupBoxSpecEdge.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSpecEdge.Enabled = false;
            this.groupBoxSpecEdge.Location = new System.Drawing.Point(64, 156);
            this.groupBoxSpecEdge.Name = "groupBoxSpecEdge";
            this.groupBoxSpecEdge.Size = new System.Drawing.Size(382, 4);
            this.groupBoxSpecEdge.TabIndex = 4;
            this.groupBoxSpecEdge.TabStop = false;
            // 
            // labelSpecEdge
            // 
            this.labelSpecEdge.Location = new System.Drawing.Point(16, 152);
            this.labelSpecEdge.Name = "labelSpecEdge";
            this.labelSpecEdge.Size = new System.Drawing.Size(76, 16);
            this.labelSpecEdge.TabIndex = 5;
            this.labelSpecEdge.Text = "Spectral edge";
            // 
            // checkBoxSpecEdge
            // 
            this.checkBoxSpecEdge.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxSpecEdge.Location = new System.Drawing.Point(44, 176);
            this.checkBoxSpecEdge.Name = "checkBoxSpecEdge";
            this.checkBoxSpecEdge.Size = new System.Drawing.Size(56, 20);
            this.checkBoxSpecEdge.TabIndex = 6;
            this.checkBoxSpecEdge.Text = "Show";
            this.checkBoxSpecEdge.CheckedChanged += new System.EventHandler(this.checkBoxSpecEdge_CheckedChanged);
            // 
            // comboBoxSpecEdgeValue
            // 
            this.comboBoxSpecEdgeValue.Items.AddRange(new object[] {
                                                                       "70",
                                                                       "80",
                                                                       "90",
                                                                       "95",
                                                                       "97"});
            this.comboBoxSpecEdgeValue.Location = new System.Drawing.Point(116, 176);
            this.comboBoxSpecEdgeValue.Name = "comboBoxSpecEdgeValue";
            this.comboBoxSpecEdgeValue.Size = new System.Drawing.Size(76, 21);
            this.comboBoxSpecEdgeValue.TabIndex = 7;
            // 
            // comboBoxSpecEdgeMode
            // 
            this.comboBoxSpecEdgeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSpecEdgeMode.Items.AddRange(new object[] {
                                                                      "Boxes",
                                                                      "Lines"});
            this.comboBoxSpecEdgeMode.Location = new System.Drawing.Point(232, 176);
            this.comboBoxSpecEdgeMode.Name = "comboBoxSpecEdgeMode";
            this.comboBoxSpecEdgeMode.Size = new System.Drawing.Size(76, 21);
            this.comboBoxSpecEdgeMode.TabIndex = 8;
            // 
            // labelSpecEdgeValue
            // 
            this.labelSpecEdgeValue.Location = new System.Drawing.Point(116, 164);
            this.labelSpecEdgeValue.Name = "labelSpecEdgeValue";
            this.labelSpecEdgeValue.Size = new System.Drawing.Size(68, 12);
            this.labelSpecEdgeValue.TabIndex = 9;
            this.labelSpecEdgeValue.Text = "Value (%):";
            // 
            // labelSpecEdgeMode
            // 
            this.labelSpecEdgeMode.Location = new System.Drawing.Point(232, 164);
            this.labelSpecEdgeMode.Name = "labelSpecEdgeMode";
            this.labelSpecEdgeMode.Size = new System.Drawing.Size(68, 12);
            this.labelSpecEdgeMode.TabIndex = 10;
            this.labelSpecEdgeMode.Text = "Show with:";
            // 
            // groupBoxPrint
            // 
            this.groupBoxPrint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPrint.Location = new System.Drawing.Point(48, 272);
            this.groupBoxPrint.Name = "groupBoxPrint";
            this.groupBoxPrint.Size = new System.Drawing.Size(398, 3);
            this.groupBoxPrint.TabIndex = 11;
            this.groupBoxPrint.TabStop = false;
            // 
            // labelAutoPrint
            // 
            this.labelAutoPrint.Location = new System.Drawing.Point(16, 268);
            this.labelAutoPrint.Name = "labelAutoPrint";
            this.labelAutoPrint.Size = new System.Drawing.Size(56, 12);
            this.labelAutoPrint.TabIndex = 12;
            this.labelAutoPrint.Text = "Auto print";
            // 
            // comboBoxAutoPrintInterval
            // 
            this.comboBoxAutoPrintInterval.Items.AddRange(new object[] {
                                                                           "2",
                                                                           "5",
                                                                           "10",
                                                                           "30",
                                                                           "60"});
            this.comboBoxAutoPrintInterval.Location = new System.Drawing.Point(116, 292);
            this.comboBoxAutoPrintInterval.Name = "comboBoxAutoPrintInterval";
            this.comboBoxAutoPrintInterval.Size = new System.Drawing.Size(76, 21);
            this.comboBoxAutoPrintInterval.TabIndex = 13;
            // 
            // labelAutoPrintInterval
            // 
            this.labelAutoPrintInterval.Location = new System.Drawing.Point(116, 280);
            this.labelAutoPrintInterval.Name = "labelAutoPrintInterval";
            this.labelAutoPrintInterval.Size = new System.Drawing.Size(72, 12);
            this.labelAutoPrintInterval.TabIndex = 14;
            this.labelAutoPrintInterval.Text = "Interval (min):";
            // 
            // labelArtifact
            // 
            this.labelArtifact.Location = new System.Drawing.Point(16, 208);
            this.labelArtifact.Name = "labelArtifact";
            this.labelArtifact.Size = new System.Drawing.Size(88, 12);
            this.labelArtifact.TabIndex = 15;
            this.labelArtifact.Text = "Artifact rejection";
            // 
            // groupBoxArtifact
            // 
            this.groupBoxArtifact.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxArtifact.Location = new System.Drawing.Point(104, 212);
            this.groupBoxArtifact.Name = "groupBoxArtifact";
            this.groupBoxArtifact.Size = new System.Drawing.Size(342, 4);
            this.groupBoxArtifact.TabIndex = 16;
            this.groupBoxArtifact.TabStop = false;
            this.groupBoxArtifact.Text = "groupBox2";
            // 
            // labelArtifactRejectionTraces
            // 
            this.labelArtifactRejectionTraces.Location = new System.Drawing.Point(116, 220);
            this.labelArtifactRejectionTraces.Name = "labelArtifactRejectionTraces";
            this.labelArtifactRejectionTraces.Size = new System.Drawing.Size(96, 12);
            this.labelArtifactRejectionTraces.TabIndex = 17;
            this.labelArtifactRejectionTraces.Text = "Number of traces:";
            // 
            // comboBoxArtifactRejectionTraces
            // 
            this.comboBoxArtifactRejectionTraces.Items.AddRange(new object[] {
                                                                                 "10",
                                                                                 "20",
                                                                                 "30",
                                                                                 "40",
                                                                                 "50"});
            this.comboBoxArtifactRejectionTraces.Location = new System.Drawing.Point(116, 232);
            this.comboBoxArtifactRejectionTraces.Name = "comboBoxArtifactRejectionTraces";
            this.comboBoxArtifactRejectionTraces.Size = new System.Drawing.Size(76, 21);
            this.comboBoxArtifactRejectionTraces.TabIndex = 18;
            // 
            // checkBoxArtifactRejection
            // 
            this.checkBoxArtifactRejection.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxArtifactRejection.Location = new System.Drawing.Point(44, 232);
            this.checkBoxArtifactRejection.Name = "checkBoxArtifactRejection";
            this.checkBoxArtifactRejection.Size = new System.Drawing.Size(40, 16);
            this.checkBoxArtifactRejection.TabIndex = 19;
            this.checkBoxArtifactRejection.Text = "On";
            this.checkBoxArtifactRejection.CheckedChanged += new System.EventHandler(this.checkBoxArtifactRejection_CheckedChanged);
            // 
            // checkBoxAutoPrint
            // 
            this.checkBoxAutoPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxAutoPrint.Location = new System.Drawing.Point(44, 292);
            this.checkBoxAutoPrint.Name = "checkBoxAutoPrint";
            this.checkBoxAutoPrint.Size = new System.Drawing.Size(56, 16);
            this.checkBoxAutoPrint.TabIndex = 20;
            this.checkBoxAutoPrint.Text = "On";
            this.checkBoxAutoPrint.CheckedChanged += new System.EventHandler(this.checkBoxAutoPrint_CheckedChanged);
            // 
            // labelHighFreqBoost
            // 
            this.labelHighFreqBoost.Location = new System.Drawing.Point(224, 28);
            this.labelHighFreqBoost.Name = "labelHighFreqBoost";
            this.labelHighFreqBoost.Size = new System.Drawing.Size(116, 16);
            this.labelHighFreqBoost.TabIndex = 21;
            this.labelHighFreqBoost.Text = "High frequency boost";
            // 
            // comboBoxHighFreqBoost
            // 
            this.comboBoxHighFreqBoost.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHighFreqBoost.Items.AddRange(new object[] {
                                                                       "0",
                                                                       "1",
                                                                       "2",
                                                                       "5",
                                                                       "10"});
            this.comboBoxHighFreqBoost.Location = new System.Drawing.Point(228, 40);
            this.comboBoxHighFreqBoost.Name = "comboBoxHighFreqBoost";
            this.comboBoxHighFreqBoost.Size = new System.Drawing.Size(100, 21);
            this.comboBoxHighFreqBoost.TabIndex = 22;
            // 
            // labelGain
            // 
            this.labelGain.Location = new System.Drawing.Point(40, 28);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(48, 12);
            this.labelGain.TabIndex = 23;
            this.labelGain.Text = "Gain:";
            // 
            // comboBoxGain
            // 
            this.comboBoxGain.Items.AddRange(new object[] {
                                                              "0.1",
                                                              "0.2",
                                                              "0.3",
                                                              "0.5",
                                                              "1.0",
                                                              "1.5",
                                                              "2.0",
                                                              "5.0",
                                                              "10.0"});
            this.comboBoxGain.Location = new System.Drawing.Point(44, 40);
            this.comboBoxGain.Name = "comboBoxGain";
            this.comboBoxGain.Size = new System.Drawing.Size(56, 21);
            this.comboBoxGain.TabIndex = 24;
            // 
            // labelSettings
            // 
            this.labelSettings.Location = new System.Drawing.Point(16, 12);
            this.labelSettings.Name = "labelSettings";
            this.labelSettings.Size = new System.Drawing.Size(48, 12);
            this.labelSettings.TabIndex = 25;
            this.labelSettings.Text = "Settings";
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSettings.Location = new System.Drawing.Point(60, 16);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(386, 3);
            this.groupBoxSettings.TabIndex = 26;
            this.groupBoxSettings.TabStop = false;
            // 
            // labelShowMode
            // 
            this.labelShowMode.Location = new System.Drawing.Point(40, 76);
            this.labelShowMode.Name = "labelShowMode";
            this.labelShowMode.Size = new System.Drawing.Size(88, 16);
            this.labelShowMode.TabIndex = 27;
            this.labelShowMode.Text = "Show spectra";
            // 
            // radioButtonCsa
            // 
            this.radioButtonCsa.Location = new System.Drawing.Point(60, 92);
            this.radioButtonCsa.Name = "radioButtonCsa";
            this.radioButtonCsa.Size = new System.Drawing.Size(104, 16);
            this.radioButtonCsa.TabIndex = 29;
            this.radioButtonCsa.Text = "as CSA";
            // 
            // radioButtonDsa
            // 
            this.radioButtonDsa.Location = new System.Drawing.Point(60, 108);
            this.radioButtonDsa.Name = "radioButtonDsa";
            this.radioButtonDsa.Size = new System.Drawing.Size(104, 16);
            this.radioButtonDsa.TabIndex = 30;
            this.radioButtonDsa.Text = "as DSA";
            // 
            // radioButtonCsaDsa
            // 
            this.radioButtonCsaDsa.Location = new System.Drawing.Point(60, 124);
            this.radioButtonCsaDsa.Name = "radioButtonCsaDsa";
            this.radioButtonCsaDsa.Size = new System.Drawing.Size(116, 16);
            this.radioButtonCsaDsa.TabIndex = 31;
            this.radioButtonCsaDsa.Text = "as CSA and DSA";
            // 
            // labelDsaColor
            // 
            this.labelDsaColor.Location = new System.Drawing.Point(228, 104);
            this.labelDsaColor.Name = "labelDsaColor";
            this.labelDsaColor.Size = new System.Drawing.Size(100, 12);
            this.labelDsaColor.TabIndex = 32;
            this.labelDsaColor.Text = "DSA color scheme";
            // 
            // comboBoxDsaColors
            // 
            this.comboBoxDsaColors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDsaColors.Items.AddRange(new object[] {
                                                                   "Hot",
                                                                   "Cold",
                                                                   "ReverseHot",
                                                                   "ReverseCold"});
            this.comboBoxDsaColors.Location = new System.Drawing.Point(228, 116);
            this.comboBoxDsaColors.Name = "comboBoxDsaColors";
            this.comboBoxDsaColors.Size = new System.Drawing.Size(100, 21);
            this.comboBoxDsaColors.TabIndex = 33;
            // 
            // CsaOptions
            // 
            this.Controls.Add(this.comboBoxDsaColors);
            this.Controls.Add(this.labelDsaColor);
            this.Controls.Add(this.radioButtonCsaDsa);
            this.Controls.Add(this.radioButtonDsa);
            this.Controls.Add(this.radioButtonCsa);
            this.Controls.Add(this.labelShowMode);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.labelSettings);
            this.Controls.Add(this.comboBoxGain);
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.comboBoxHighFreqBoost);
            this.Controls.Add(this.labelHighFreqBoost);
            this.Controls.Add(this.checkBoxAutoPrint);
            this.Controls.Add(this.checkBoxArtifactRejection);
            this.Controls.Add(this.comboBoxArtifactRejectionTraces);
            this.Controls.Add(this.labelArtifactRejectionTraces);
            this.Controls.Add(this.groupBoxArtifact);
            this.Controls.Add(this.labelArtifact);
            this.Controls.Add(this.labelAutoPrintInterval);
            this.Controls.Add(this.comboBoxAutoPrintInterval);
            this.Controls.Add(this.labelAutoPrint);
            this.Controls.Add(this.groupBoxPrint);
            this.Controls.Add(this.labelSpecEdgeMode);
            this.Controls.Add(this.labelSpecEdgeValue);
            this.Controls.Add(this.comboBoxSpecEdgeMode);
            this.Controls.Add(this.comboBoxSpecEdgeValue);
            this.Controls.Add(this.checkBoxSpecEdge);
            this.Controls.Add(this.labelSpecEdge);
            this.Controls.Add(this.groupBoxSpecEdge);
            this.Controls.Add(this.comboBoxFrequency);
            this.Controls.Add(this.labelFreq);
            this.Controls.Add(this.labelEpochLength);
            this.Controls.Add(this.comboBoxEpochLength);
            this.Name = "CsaOptions";
            this.Size = new System.Drawing.Size(462, 328);
            this.Tag = "Csa";
            this.Load += new System.EventHandler(this.CsaOptions_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary> 
        /// Transfer the parameter values from the display back to the analyzer.
        /// </summary>
        public void Apply() {
            // get epoch length
            m_csaAnalyzer.m_epochLengthSec = Convert.ToInt32(this.comboBoxEpochLength.Text);
            // get freq range
            m_csaAnalyzer.m_freqRangeHz = Convert.ToInt32(this.comboBoxFrequency.Text);
            // get high freq boost
            m_csaAnalyzer.m_highFreqBoost = Convert.ToSingle(this.comboBoxHighFreqBoost.Text);
            // get gain
            float gainVal;
            // The gain box is editable, so text that is not a number keeps the current gain.
            if (!Single.TryParse(this.comboBoxGain.Text, out gainVal)) gainVal = m_csaAnalyzer.m_gain;
            // Gain has a floor of 0.0001. For example, an entered "0" or "-2" is stored as
            // 0.0001f.
            if (gainVal > 0.0001) m_csaAnalyzer.m_gain = gainVal;
            else m_csaAnalyzer.m_gain = 0.0001f;
            // get csa/dsa
            if (this.radioButtonCsa.Checked) {
                m_csaAnalyzer.m_csaMode = CsaMode.Csa;
            } else if (this.radioButtonDsa.Checked) {
                m_csaAnalyzer.m_csaMode = CsaMode.Dsa;
            } else {
                // Reached when neither of the first two buttons is checked, including when none of
                // the three is, so that state is stored as Both.
                m_csaAnalyzer.m_csaMode = CsaMode.Both;
            }
            // get colors
            m_csaAnalyzer.m_dsaColors = (DsaColors) Enum.Parse(typeof(DsaColors), this.comboBoxDsaColors.Text);
            // get artifact rejection
            m_csaAnalyzer.m_artifactRejectionOn = this.checkBoxArtifactRejection.Checked;
            // The trace count is read even when rejection is off, so the last chosen count is kept
            // for the next time. Like the other editable boxes below, text that is not a number
            // keeps the current value.
            int traces;
            if (Int32.TryParse(this.comboBoxArtifactRejectionTraces.Text, out traces)) m_csaAnalyzer.m_artifactRejectionTraces = traces;
            // get autoprint
            m_csaAnalyzer.m_autoPrintOn = this.checkBoxAutoPrint.Checked;
            int interval;
            // For example, a typed "15" is stored as 15 minutes even though it is not in the list.
            if (Int32.TryParse(this.comboBoxAutoPrintInterval.Text, out interval)) m_csaAnalyzer.m_autoPrintIntervalMin = interval;
            // get spectral edge
            m_csaAnalyzer.m_spectralEdgeShow = this.checkBoxSpecEdge.Checked;
            double percent;
            // Parsed as a double, so a typed "92.5" is kept as 92.5, as are the listed 70 to 97.
            if (Double.TryParse(this.comboBoxSpecEdgeValue.Text, out percent)) m_csaAnalyzer.m_spectralEdgePercent = percent;
            // The mode box holds SpectralEdgeMode values added in Load, so its text is an enum
            // name that Enum.Parse maps back.
            m_csaAnalyzer.m_spectralEdgeMode = (SpectralEdgeMode) Enum.Parse(typeof(SpectralEdgeMode), this.comboBoxSpecEdgeMode.Text);
        }

        /// <summary> 
        /// Set edit boxes to grayed or darkened mode, depending on whether or not the 
        /// spectral edge is checked.
        /// </summary>
        private void checkBoxSpecEdge_CheckedChanged(object sender, System.EventArgs e) {
            // Same enabling logic as the spectral edge block at the end of CsaOptions_Load; the
            // two must stay in step.
            if (this.checkBoxSpecEdge.Checked) {
                this.labelSpecEdgeValue.Enabled = true;
                this.comboBoxSpecEdgeValue.Enabled = true;
                this.labelSpecEdgeMode.Enabled = true;
                this.comboBoxSpecEdgeMode.Enabled = true;
            } else {
                this.labelSpecEdgeValue.Enabled = false;
                this.comboBoxSpecEdgeValue.Enabled = false;
                this.labelSpecEdgeMode.Enabled = false;
                this.comboBoxSpecEdgeMode.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors Apply field by field, so a new setting needs a line in both.
        /// </summary>
        private void CsaOptions_Load(object sender, System.EventArgs e) {
            // set epoch length combo box
            this.comboBoxEpochLength.Text = m_csaAnalyzer.m_epochLengthSec.ToString();
            // set freq range combo box
            this.comboBoxFrequency.Text = m_csaAnalyzer.m_freqRangeHz.ToString();
            // set high freq boost combo box
            this.comboBoxHighFreqBoost.Text = m_csaAnalyzer.m_highFreqBoost.ToString();
            // set gain combo box
            this.comboBoxGain.Text = m_csaAnalyzer.m_gain.ToString();
            // set csa/dsa radiobuttons
            switch (m_csaAnalyzer.m_csaMode) {
                // A mode that matches none of these cases leaves all three buttons unchecked, and
                // Apply would then store Both.
                case CsaMode.Csa:
                    this.radioButtonCsa.Checked = true;
                    break;
                case CsaMode.Dsa:
                    this.radioButtonDsa.Checked = true;
                    break;
                case CsaMode.Both:
                    this.radioButtonCsaDsa.Checked = true;
                    break;
            }
            // set dsa colors combo
            this.comboBoxDsaColors.Items.Clear();
            // The list was cleared first, so it holds only enum values, which the SelectedItem
            // assignment below can match.
            foreach(DsaColors someColor in Enum.GetValues(typeof(DsaColors))){
                this.comboBoxDsaColors.Items.Add(someColor);
            }
            // Selecting by value works because the items are now DsaColors values, not strings.
            this.comboBoxDsaColors.SelectedItem = m_csaAnalyzer.m_dsaColors;
            // set artifact rejection
            this.comboBoxArtifactRejectionTraces.Text = m_csaAnalyzer.m_artifactRejectionTraces.ToString();
            // Enabled is set here as well as Checked because setting Checked to its current value
            // raises no CheckedChanged, so the handler alone would not gray out the inputs when
            // the box is already unchecked.
            if (m_csaAnalyzer.m_artifactRejectionOn) {
                this.checkBoxArtifactRejection.Checked = true;
                this.labelArtifactRejectionTraces.Enabled = true;
                this.comboBoxArtifactRejectionTraces.Enabled = true;
            } else {
                this.checkBoxArtifactRejection.Checked = false;
                this.labelArtifactRejectionTraces.Enabled = false;
                this.comboBoxArtifactRejectionTraces.Enabled = false;
            }
            // set auto print
            this.comboBoxAutoPrintInterval.Text = m_csaAnalyzer.m_autoPrintIntervalMin.ToString();
            // As with artifact rejection, the interval text is filled in even when auto print is
            // off, so the stored value shows once the box is enabled.
            if (m_csaAnalyzer.m_autoPrintOn) {
                this.checkBoxAutoPrint.Checked = true;
                this.labelAutoPrintInterval.Enabled = true;
                this.comboBoxAutoPrintInterval.Enabled = true;
            } else {
                this.checkBoxAutoPrint.Checked = false;
                this.labelAutoPrintInterval.Enabled = false;
                this.comboBoxAutoPrintInterval.Enabled = false;
            }
            // set spectral edge
            this.comboBoxSpecEdgeMode.Items.Clear();
            this.comboBoxSpecEdgeValue.Text = m_csaAnalyzer.m_spectralEdgePercent.ToString();
            // Only the mode box is refilled from the enum; the value box keeps its designer list,
            // and its text was just set from the stored percent, e.g. 95 shows as "95".
            foreach(SpectralEdgeMode someMode in Enum.GetValues(typeof(SpectralEdgeMode))){
                this.comboBoxSpecEdgeMode.Items.Add(someMode);
            }
            this.comboBoxSpecEdgeMode.SelectedItem = m_csaAnalyzer.m_spectralEdgeMode;
            if (m_csaAnalyzer.m_spectralEdgeShow) {
                this.checkBoxSpecEdge.Checked = true;
                this.labelSpecEdgeValue.Enabled = true;
                this.comboBoxSpecEdgeValue.Enabled = true;
                this.labelSpecEdgeMode.Enabled = true;
                this.comboBoxSpecEdgeMode.Enabled = true;
            } else {
                this.checkBoxSpecEdge.Checked = false;
                this.labelSpecEdgeValue.Enabled = false;
                this.comboBoxSpecEdgeValue.Enabled = false;
                this.labelSpecEdgeMode.Enabled = false;
                this.comboBoxSpecEdgeMode.Enabled = false;
            }
        }

        /// <summary> 
        /// Set edit boxes to grayed or darkened mode, depending on whether or not the 
        /// autoprint is checked.
        /// </summary>
        private void checkBoxAutoPrint_CheckedChanged(object sender, System.EventArgs e) {
            // Toggles the interval label and box together; Apply still reads the interval while
            // they are disabled.
            if (this.checkBoxAutoPrint.Checked) {
                this.labelAutoPrintInterval.Enabled = true;
                this.comboBoxAutoPrintInterval.Enabled = true;
            } else {
                this.labelAutoPrintInterval.Enabled = false;
                this.comboBoxAutoPrintInterval.Enabled = false;
            }
        }

        /// <summary> 
        /// Set edit boxes to grayed or darkened mode, depending on whether or not the 
        /// artifact rejection is checked.
        /// </summary>
        private void checkBoxArtifactRejection_CheckedChanged(object sender, System.EventArgs e) {
            // Only the trace count inputs are toggled; the check box itself stays enabled so
            // rejection can be turned back on.
            if (this.checkBoxArtifactRejection.Checked) {
                this.labelArtifactRejectionTraces.Enabled = true;
                this.comboBoxArtifactRejectionTraces.Enabled = true;
            } else {
                this.labelArtifactRejectionTraces.Enabled = false;
                this.comboBoxArtifactRejectionTraces.Enabled = false;
            }
        }
    }
}
