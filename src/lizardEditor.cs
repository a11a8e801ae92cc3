#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

#endregion

namespace LizardControls
{
	#region lizardEditor

	internal class lizardEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// A dialog is offered only when a descriptor context exists; otherwise the base edit style
		/// applies.
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			if (context  != null)
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			if (context  != null && provider != null)
			{
				@global.Caption = context.PropertyDescriptor.Name;
				@global.text	   = context.PropertyDescriptor.Description;
				IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (editorService != null)
				{
					// Create an instance of the UI editor form.
					lizardTextEditForm editorForm = new lizardTextEditForm();
					// Set its initial size.
					editorForm.Text  = @global.Caption;
					editorForm.Width = 336;
					editorForm.Height = 210;
					editorForm.Left = 0;
					editorForm.Top = 0;
					editorForm.ControlBox = false;
					editorForm.SizeGripStyle = SizeGripStyle.Hide;
					editorForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
					editorForm.ControlBox = true;
					editorForm.StartPosition = FormStartPosition.CenterParent;

					// Create and configure the controls of the form.
					TextBox    textBox = new TextBox();
					Button     okbtn   = new Button();
					RichTextBox  txtH  = new RichTextBox();


					// Assign the text box control as a child of the form.
					textBox.Parent = editorForm;
					textBox.Multiline = true;
					textBox.BorderStyle = BorderStyle.Fixed3D;
					
					// Size the text box to reside near the top of the form.
					textBox.Width = 336;
					textBox.Height = 70;
					// Anchored on all sides, the text box takes up any growth when the dialog is
					// resized, while the help text and button stay pinned to the bottom.
					textBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
					textBox.Font  = new Font(FontFamily.GenericSansSerif, 10f);

					txtH.Parent = editorForm;
					txtH.Text  = @global.text;
					txtH.BackColor = editorForm.BackColor;
					txtH.ReadOnly = true;
					txtH.WordWrap = true;
					txtH.Left = 2;
					// 74 places the help text just below the 70-pixel text box.
					txtH.Top = 74;
					txtH.Width = 324;
					txtH.Height = 70;
					txtH.Show();
					txtH.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

					// Set up the dialog OK button.
					okbtn.Parent = editorForm;
					okbtn.BackgroundImageLayout = ImageLayout.None;
					okbtn.BackgroundImage = global::LizardControls.Properties.Resources.Exit16;
					okbtn.Width = 24;
					okbtn.Height = 24;
					okbtn.ImageAlign = ContentAlignment.MiddleCenter;
					// 148 is the help text's Top plus its Height plus a gap: 74 + 70 + 4.
					okbtn.Top	 = 148;
					okbtn.FlatStyle = FlatStyle.Standard;
					okbtn.Left = 300;
					okbtn.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);;
					// Setting DialogResult lets a click close the modal dialog and make ShowDialog
					// return OK without a Click handler.
					okbtn.DialogResult = DialogResult.OK;
					okbtn.Show();
					textBox.Show();

					// Display the form as a modal dialog box.
					textBox.Text = (string)value;
					// Retrieve the value.
					if(editorService.ShowDialog(editorForm) == DialogResult.OK)
					{
						return textBox.Text;
					}
				}
			}

			// Reached when the context, provider or editor service is missing, or the dialog is
			// not confirmed; the base editor then hands back value unchanged.
			return base.EditValue (context, provider, value);
		} // end EditValue

		// Define the UI editor form.
		internal class lizardTextEditForm : System.Windows.Forms.Form
		{
			public void tbnOk_Click(object sender, System.EventArgs e)
			{
				if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
					this.Close();
			}// end of tbnOk_Click
		}// end of lizardTextEditForm
	}// end of lizardEditor
	#endregion LizardEditor

}// end of namespace LizardControls
