/*
 * Hosts a lizardComboBox beside an optional 19×19 flat close button in one Control and keeps the
 * panel sized to fit them. The constructor validates a license, wires the button's events and
 * styles the button, then parents the combo and sizes the panel to it. Clicking the button
 * disposes the whole panel. Disposal or finalization clears ObjectNodeLoaded on the lizardTreeNode
 * given to setNode.
 */
using System;
using System.Windows.Forms;

namespace LizardControls
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Design;

  [Serializable]
  [LicenseProvider(typeof(lizardLicenceProvider)), ToolboxBitmap("C:\\Dev\\myControls\\Resources\\combopanel.png")]
  public class lizardComboPanel : Control
  {
    #region methods



    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      // Marks the node given to setNode as no longer loaded when the panel goes away, whether
      // through the close button or through its owner.
      if (disposing && node != null)
      {
        node.ObjectNodeLoaded = false;
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    #endregion

    #region members

    private System.ComponentModel.IContainer components;
    private lizardComboBox cb = new lizardComboBox();
    private Button b = new Button();
    private License license = null;
    internal bool canDesign = false;

    bool _showCloseButton;
    bool _loadCombo;
    lizardTreeNode node;
    #endregion

    #region C'tor/D'tor

    public lizardComboPanel()
    {
      InitializeComponent();
      // LicenseManager.Validate throws a LicenseException when no valid license is granted, so the
      // rest of the constructor runs only with one.
      license = LicenseManager.Validate(typeof(lizardComboPanel), this);

      if (license.GetType().Name == "RunTimeLicence")
        canDesign = false;

      if (license.GetType().Name == "DesignTimeLicence")
        canDesign = true;

      b.Parent = this;
      b.Click += new EventHandler(this.b_Click);
      b.MouseMove += new MouseEventHandler(this.b_MouseMove);
      b.MouseLeave += new EventHandler(this.b_MouseLeave);

      // button() runs before setParams because it centers the button using cb.Height. setParams
      // then sizes the panel to the combo alone, and ShowCloseButton widens it later.
      button();
      setParams(this);
      
      this.Resize += new EventHandler(this.lizardComboPanel_Resize);
    }

    ~lizardComboPanel()
    {
      if (node != null)
      {
        node.ObjectNodeLoaded = false;
      }
      base.Dispose(false);
    }

    #endregion

    #region properties

    internal Button Btn
    {
      get{ return b;}
    }

    #endregion

    #region event handling
    void b_MouseLeave(object sender, EventArgs e)
    {
      this.b.BackgroundImage = LizardControls.Properties.Resources.Exit16;
      b.BackColor = this.BackColor;
    }

    void b_MouseMove(object sender, MouseEventArgs e)
    {
      this.b.BackgroundImage = LizardControls.Properties.Resources.Exit16_h;
      b.BackColor = this.BackColor;
    }
    void b_Click(object sender, lizardButtonArgs e)
    {
      Dispose();
    }

    public bool LoadCombo
    {
      get { return _loadCombo; }
      set
      {
        _loadCombo = value;
        if(_loadCombo)
        {
          this.cb.LoadData();
        }
      }
    }

    public lizardComboBox Combo_Box
    {
      get { return cb; }
    }


    /// <summary>
    /// With the close button shown, the combo gets the width left over: a panel 200 wide with the
    /// 19-wide button gives a combo 181 wide, and the height is locked to the combo's. Without the
    /// button, the combo fills the width and the height is left alone.
    /// </summary>
    void lizardComboPanel_Resize(object sender, EventArgs e)
    {
      if (ShowCloseButton)
      {
        cb.Width = this.Width - b.Width;
        this.Height = cb.Height;
      }
      else
      {
        cb.Width = this.Width;
      }
    }

    internal void b_Click(object sender, EventArgs e)
    {
      Dispose();
    }
    
    #endregion

    internal lizardComboBox Combobox
    {
      get { return cb; }
      set { cb = value; }
    }
    
    #region properties

    public bool ShowCloseButton
    {
      get
      {
        return _showCloseButton;
      }
      // True puts the button at the left, shifts the combo right by the button width and grows the
      // panel to button plus combo. False hides the button and shrinks the panel back to the combo
      // at the origin.
      set
      {
        _showCloseButton = value;
        if (_showCloseButton)
        {
          b.Show();
          this.Width = b.Width + cb.Width;
          cb.Left = b.Width;
          this.Height = cb.Height;
        }
        else
        {
          if (b != null)
          {
            b.Hide();
            if (cb != null)
            {
              this.Height = cb.Height;
              this.Width = cb.Width;
              cb.Left = 0;
              cb.Top = 0;
            }
          }
        }
      }
    }

    #endregion

    internal void button()
    {
      b.Width = 19;
      b.Height = 19;
      b.Image = null;
      b.BackgroundImage = LizardControls.Properties.Resources.Exit16;
      // Integer division centers the button: a combo 21 high gives Top = 21/2 - 19/2 = 10 - 9 = 1.
      b.Left = 0;
      //get the middle of the combobox height...
      b.Top = cb.Height / 2 - b.Height / 2;
      b.AutoSize = false;
      b.Text = "";
      b.BackgroundImageLayout = ImageLayout.Center;
      b.FlatStyle = FlatStyle.Flat;
      b.FlatAppearance.BorderSize = 0;
    }

    internal void setNode(lizardTreeNode n)
    {
      node = n;
    }

    internal void setParams(Object sender)
    {
      this.cb.Parent = this;

      this.cb.Show();
      Width = cb.Width;
      Height = cb.Height;
    }

    /// <summary>
    /// Returns button plus combo width whether or not the button is shown. It also syncs the
    /// button's back color with the panel.
    /// </summary>
    internal int panelSize()
    {
      b.BackColor = this.BackColor;
      return (b.Width + cb.Width);
    }

  }

}
