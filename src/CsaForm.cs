/*
 * Hosts a borderless Windows Forms window for a CSA plug-in. The left side switches between a
 * read-only help text box and an EEG control, and a splitter separates it from a right panel where
 * the analyzer's CSA bitmap is drawn. A run toolbar is docked at the bottom. The constructor
 * builds this layout and links the toolbar and the given analyzer to each other. The paint, resize
 * and splitter handlers all call into the CSA analyzer, so it must be set through Analyzer before
 * they run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EegAnalyzersB;

namespace CsaAnalyzer
{
	public class CsaForm : System.Windows.Forms.Form
    {
		private System.Windows.Forms.ImageList ToolBarImageList;
        private EegAnalyzersB.EegControl m_eegControl;
        private EegAnalyzersB.RunToolbar runToolbar;

		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelCsa;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox m_textBoxHelp;
		/// <summary>
		/// Set only through the Analyzer property; the handlers below use it without a null check.
		/// </summary>
		private CsaAnalyzer m_csaAnalyzer;

		#region Designer code
		private void InitializeComponent()
		{
            //
            // Required for Windows Form Designer support
            //
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CsaForm));
            this.ToolBarImageList = new System.Windows.Forms.ImageList(this.components);
            this.runToolbar = new EegAnalyzersB.RunToolbar();
            this.m_eegControl = new EegAnalyzersB.EegControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelCsa = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            // ToolBarImageList
            //
            this.ToolBarImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ToolBarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ToolBarImageList.ImageStream")));
            this.ToolBarImageList.TransparentColor = System.Drawing.Color.Transparent;
            //
            // runToolbar
            //
            this.runToolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.runToolbar.EegAnalyzer = null;
            this.runToolbar.Location = new System.Drawing.Point(0, 296);
            this.runToolbar.Name = "runToolbar";
            this.runToolbar.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.runToolbar.Size = new System.Drawing.Size(632, 24);
            this.runToolbar.TabIndex = 0;
            //
            // m_eegControl
            //
            this.m_eegControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(204)));
            this.m_eegControl.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.m_eegControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_eegControl.EventsFont = new System.Drawing.Font("Times New Roman", 10F);
            this.m_eegControl.Grid200msec = true;
            this.m_eegControl.GridColor = System.Drawing.Color.LightGray;
            this.m_eegControl.GridSec = true;
            this.m_eegControl.LabelsFont = new System.Drawing.Font("Arial", 8F);
            this.m_eegControl.Location = new System.Drawing.Point(0, 0);
            this.m_eegControl.Name = "m_eegControl";
            this.m_eegControl.Size = new System.Drawing.Size(240, 296);
            this.m_eegControl.TabIndex = 1;
            this.m_eegControl.Visible = false;
            this.m_eegControl.LeftButtonUp += new System.Windows.Forms.MouseEventHandler(this.eegControl_MouseUp);
            //
            // splitter1
            //
            this.splitter1.Location = new System.Drawing.Point(240, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 296);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            this.splitter1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitter1_MouseUp);
            //
            // panelCsa
            //
            this.panelCsa.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.panelCsa.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCsa.Location = new System.Drawing.Point(243, 0);
            this.panelCsa.Name = "panelCsa";
            this.panelCsa.Size = new System.Drawing.Size(389, 296);
            this.panelCsa.TabIndex = 3;
            this.panelCsa.Resize += new System.EventHandler(this.panelCsa_Resize);
            this.panelCsa.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCsa_Paint);
            //
            // CsaForm
            //
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(632, 320);
            this.ControlBox = false;
            this.Controls.Add(this.panelCsa);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.m_eegControl);
            this.Controls.Add(this.runToolbar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CsaForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "CsaForm";
            this.Activated += new System.EventHandler(this.CsaForm_Activated);
            this.ResumeLayout(false);
        }
		#endregion

        #region Properties
        // Property Analyzer
        public CsaAnalyzer Analyzer
        {
            // Write-only; this is the only way the form receives the CSA analyzer its handlers
            // call.
            set { m_csaAnalyzer = value; }
        }
        // Property EegControl
        public EegControl EegControl
        {
            get { return m_eegControl; }
        }
		// Property CsaPanel
		public System.Windows.Forms.Panel CsaPanel
		{
			get { return panelCsa; }
		}
		#endregion

		#region Constructor and Destructor

        public CsaForm(EegAnalyzer eegAnalyzer)
		{
			InitializeComponent();
			// 
			// Initialize text box for help
			//
			m_textBoxHelp = new TextBox();    
			m_textBoxHelp.AcceptsReturn = true;   
			m_textBoxHelp.AutoSize = false;   
			m_textBoxHelp.BackColor = Color.Honeydew;
            m_textBoxHelp.Dock = DockStyle.Left;
			m_textBoxHelp.Location = new System.Drawing.Point(0, 0);  
			m_textBoxHelp.Multiline = true;    
			m_textBoxHelp.Name = "textBoxHelp";   
			m_textBoxHelp.ReadOnly = true;  
			m_textBoxHelp.Size = new System.Drawing.Size(240, 296); 
			m_textBoxHelp.TabIndex = 4;   
			m_textBoxHelp.Text = "Demo version of CSA Analyzer plug-in from FenreLin, Inc.";   
			m_textBoxHelp.TextAlign = HorizontalAlignment.Center;   
			m_textBoxHelp.WordWrap = false;    
			m_textBoxHelp.MouseUp += new MouseEventHandler(TextBoxHelp_MouseUp);  
			// The EEG control starts hidden, so this help box is what the left side shows first.
			this.Controls.Add(m_textBoxHelp);  

            // Printing is not offered on this form, so both print buttons are hidden.
            runToolbar.ButtonPrint.Visible = false;
            runToolbar.ButtonPrintPreview.Visible = false;
			// Replaces the one-line text set above with the full help.
			m_textBoxHelp.Text =
				"\r\nDemo version of CSA Analyzer plug-in from FenreLin, Inc.\r\n" +
				"\r\nThis plug-in program detects spikes in EEG." +
				"\r\nLeft panel shows this help or EEG data if left clicked." +
				"\r\nRight panel shows CSA distribution for selected channels." +
				"\r\n\r\nTo start CSA select channels on the bottom EEG screen"+
				"\r\nusing left mouse and press ‘Start’ button." +
				"\r\n\r\nTo change CSA settings use ‘Setup…’ button.";
            // Toolbar and analyzer reference each other.
            runToolbar.EegAnalyzer = eegAnalyzer;
            eegAnalyzer.RunToolbar = runToolbar;    // attach the toolbar to analyzer, so analyzer could change mouse mode
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Event handlers

		// Event Activated
		private void CsaForm_Activated(object sender, EventArgs e)
		{
		}

		// Event Paint the CSA image
		private void panelCsa_Paint(object sender, PaintEventArgs e)
		{
			CsaImageBuilder csaImageBuilder = m_csaAnalyzer.ScreenCsaImageBuilder;
			// Nothing is drawn until the analyzer has a screen image builder.
			if (csaImageBuilder == null)
				return;
			Graphics graph = Graphics.FromHwnd(panelCsa.Handle);
			// Drawn at the panel's top-left at the bitmap's own pixel size, so any part larger
			// than the panel is cut off.
			graph.DrawImageUnscaled(csaImageBuilder.Bitmap, 0,0);
			graph.Dispose();		
		}
		// Event panelCsa Resize
		private void panelCsa_Resize(object sender, System.EventArgs e)
		{
			Panel csaPanel = (Panel) sender;
			// Lets the analyzer react to the panel's new size.
			m_csaAnalyzer.ScreenCsaSizeChanged(csaPanel);
		}
		// Event User Click on Text Box
		private void TextBoxHelp_MouseUp(object sender, MouseEventArgs e)
		{
			// A click on the help swaps it for the EEG view; eegControl_MouseUp swaps back.
			m_textBoxHelp.Visible = false;
			m_eegControl.Visible = true;
		}
		// Event splitter1 MouseUp
		private void splitter1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_csaAnalyzer.GiveFocusToClient();
		}
		// Event eegControl MouseUp
		private void eegControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_eegControl.Visible = false;
			m_textBoxHelp.Visible = true;
		}
		#endregion
	}
}
