/*
 * Binds a WinForms label to one of the lizard input controls, taking that control's PrettyName as
 * its text and registering itself as the control's ControlLabel. Setting Flash starts a 500 ms
 * timer that blinks the label by toggling its visibility, and swaps in the warning colour and
 * font. Clearing Flash restores the saved colour and font and makes sure the label is left
 * visible. The constructor validates a licence and uses the licence type's name to decide
 * canDesign.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace LizardControls
{
	[LicenseProvider(typeof(lizardLicenceProvider))]
	[ToolboxBitmap(@"C:\Dev\myControls\Resources\label.bmp")]
	public class lizardLabel : System.Windows.Forms.Label
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer lizardTimer;
		private System.ComponentModel.License license;
		internal bool canDesign;

		private Control _childof;
		private bool _flash;
		private bool _timerOn;
		private Font _warningBoldFs;
		private Font _fontBuf;
		private Timer _t = new Timer();
		private Color _colorBuf = new Color();
		private Color _warningColor = new Color();

		private lizardTextBox t;
		private lizardCheckBox ch;
		private lizardComboBox cb;
		private lizardListBox lb;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.lizardTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lizardTimer
            // 
            this.lizardTimer.Interval = 500;
            this.lizardTimer.Tick += new System.EventHandler(this.lizardTimer_Tick);
            this.ResumeLayout(false);
        }
		#endregion

		public lizardLabel()
		{
			InitializeComponent();

			// LicenseManager.Validate throws when no valid licence is granted, so construction
			// fails in that case.
			license = LicenseManager.Validate(typeof(lizardLabel), this);

			// If the licence type name matches neither string, canDesign keeps its default of
			// false.
			if(license.GetType().Name == "RunTimeLicence")
			{
				canDesign = false;
			}
			else if(license.GetType().Name == "DesignTimeLicence")
			{
				canDesign = true;
			}
		}

		~lizardLabel()
		{
			Dispose(false);
		}

		#region Properties
		[Category("Lizards"),
		Description("The associated parent for this label, used to provide a visual prompt when condition arise...")]
		public System.Windows.Forms.Control ChildOf
		{
			get { return _childof; }
			set
			{
				_childof = value;

				// Assigning null only clears the binding; the label keeps its current text.
				if (_childof != null)
				{
					setLabelText(_childof);
				}

			}
		}

		[Category("Lizards"),
		Description("true, begins the flash cycle if parents control AllowNull value is false and leaving control empty, ...")]
		public bool Flash
		{
			get { return _flash; }
			set
			{

				_flash = value;

				// The setter applies the change at once, so toggling Flash immediately starts or
				// stops blinking.
				Execute(_flash);
			}
		}

		[Category("Lizards"),
		Description("The color of the labels Text when in its flash cycle, ...")]
		public Color WarningTextColor
		{
			get	{ return _warningColor; }
			set	{ _warningColor = value; }
		}


		[Category("Lizards"),
		Description("true, set Bold text, ...")]
		public Font WarningTextBold
		{
			get { return _warningBoldFs; }
			set	{ _warningBoldFs = value; }
		}

		#endregion

		#region Methods

		public void Execute(bool flash)
		{
			lizardTimer.Enabled = flash;
			// The interval is reset on every call, so each hide or show step lasts 500 ms and a
			// full blink takes one second.
			lizardTimer.Interval = 500;
			
			if (flash)
			{
				// Once the label shows the warning colour, later calls keep the saved colour and
				// font unchanged.
				if (ForeColor != _warningColor)
				{
					_colorBuf = ForeColor;
					_fontBuf = Font;
				}

				ForeColor = _warningColor;
				Font = _warningBoldFs;
			}
			else
			{
				ForeColor = _colorBuf;
				Font = _fontBuf;

				// A tick may have hidden the label just before the timer stopped, so it is shown
				// again here.
				if (Visible == false)
				{
					Visible = true;
				}
			}

		}

		private void setLabelText(Control c)
		{
			// These are separate checks, so a control matching none of the four types leaves the
			// text and the cached fields unchanged.
			if (c is lizardTextBox) 
			{ 

				t = (lizardTextBox) c;
				
				t.ControlLabel = this;
				Text = t.PrettyName;
			}

			if (c is lizardCheckBox) 
			{
				ch = (lizardCheckBox) c;

				ch.ControlLabel = this;
				Text = ch.PrettyName;
			}

			if (c is lizardComboBox) 
			{
				cb = (lizardComboBox) c;

				cb.ControlLabel = this;
				Text = cb.PrettyName;
			}

			if (c is lizardListBox) 
			{
				lb = (lizardListBox) c;

				
				lb.ControlLabel = this;
				Text = lb.PrettyName;
			}
		}

		#endregion

		#region Local Events
		private void lizardTimer_Tick(object sender, System.EventArgs e)
		{
			if (_timerOn == false)
			{
				Visible = true;
			}

			if (_timerOn == true)
			{
				Visible = false;
			}

			// The flag flips after each tick, so ticks alternate between showing and hiding the
			// label.
			_timerOn = !_timerOn;
		}
		#endregion
	}
}
