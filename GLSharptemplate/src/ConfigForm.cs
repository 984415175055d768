/*
 * Edits the saved screensaver settings: a colour for each of the two helices, a background colour,
 * and whether models are drawn solid or as wireframe. The constructor builds the controls, loads a
 * Settings object and copies its stored ARGB integers and model flag into the colour panels and
 * radio buttons. Clicking a panel opens the one shared colour dialog and changes only that panel.
 * Nothing is stored until OK, which copies the panels and radio state back into the same Settings
 * object, saves it and closes. Cancel closes without saving, so every colour picked in the dialog
 * is discarded.
 */
using GLSharp;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GLSharp_template
{
	// 設定画面
	public class ConfigForm : Form
	{
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Holds the three colour swatches and their captions. The panels also act as the edited
		/// values: their BackColor is what OK writes back.
		/// </summary>
		private System.Windows.Forms.GroupBox CF_GBox_Color;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel CF_PNL_BgColor;
		private System.Windows.Forms.Panel CF_PNL_Helix2;
		private System.Windows.Forms.Panel CF_PNL_Helix1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox CF_GBox_Model;
		/// <summary>
		/// Both radio buttons have CF_GBox_Model as their parent, so WinForms keeps only one of
		/// them checked at a time.
		/// </summary>
		private System.Windows.Forms.RadioButton CF_RBtn_Wire;
		private System.Windows.Forms.RadioButton CF_RBtn_Std;
		private System.Windows.Forms.Button CF_Btn_OK;
		private System.Windows.Forms.Button CF_Btn_Cancel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose (bool disposing)
		{
			// Managed components are disposed only on an explicit Dispose (disposing true), not
			// when called from the finalizer.
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}
		
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			CF_GBox_Color = new System.Windows.Forms.GroupBox ();
			label3 = new System.Windows.Forms.Label ();
			label2 = new System.Windows.Forms.Label ();
			CF_PNL_BgColor = new System.Windows.Forms.Panel ();
			CF_PNL_Helix2 = new System.Windows.Forms.Panel ();
			CF_PNL_Helix1 = new System.Windows.Forms.Panel ();
			label1 = new System.Windows.Forms.Label ();
			CF_GBox_Model = new System.Windows.Forms.GroupBox ();
			CF_RBtn_Wire = new System.Windows.Forms.RadioButton ();
			CF_RBtn_Std = new System.Windows.Forms.RadioButton ();
			CF_Btn_OK = new System.Windows.Forms.Button ();
			CF_Btn_Cancel = new System.Windows.Forms.Button ();
			// colorDialog1 is created here even though its field is declared after the
			// constructor, because field order does not matter in C#. The three panel click
			// handlers need it to be non-null.
			colorDialog1 = new System.Windows.Forms.ColorDialog ();
			CF_GBox_Color.SuspendLayout ();
			CF_GBox_Model.SuspendLayout ();
			// Layout is suspended on both group boxes and the form while children are added and
			// positioned, then resumed at the end, so the controls are laid out once rather than
			// after each change.
			this.SuspendLayout ();
			// 
			// CF_GBox_Color
			// 
			CF_GBox_Color.Controls.Add (label3);
			CF_GBox_Color.Controls.Add (label2);
			CF_GBox_Color.Controls.Add (CF_PNL_BgColor);
			CF_GBox_Color.Controls.Add (CF_PNL_Helix2);
			CF_GBox_Color.Controls.Add (CF_PNL_Helix1);
			CF_GBox_Color.Controls.Add (label1);
			CF_GBox_Color.Location = new System.Drawing.Point (12, 12);
			CF_GBox_Color.Name = "CF_GBox_Color";
			CF_GBox_Color.Size = new System.Drawing.Size (224, 137);
			CF_GBox_Color.TabIndex = 0;
			CF_GBox_Color.TabStop = false;
			CF_GBox_Color.Text = "色の設定";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point (33, 100);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size (51, 12);
			label3.TabIndex = 1;
			label3.Text = "背景の色";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point (33, 63);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size (92, 12);
			label2.TabIndex = 1;
			label2.Text = "奥側ヘリックスの色";
			// 
			// CF_PNL_BgColor
			// 
			CF_PNL_BgColor.BackColor = System.Drawing.Color.Red;
			CF_PNL_BgColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			CF_PNL_BgColor.Location = new System.Drawing.Point (160, 97);
			CF_PNL_BgColor.Name = "CF_PNL_BgColor";
			CF_PNL_BgColor.Size = new System.Drawing.Size (32, 18);
			CF_PNL_BgColor.TabIndex = 0;
			CF_PNL_BgColor.Click += new System.EventHandler (CF_PNL_BgColor_Click);
			// 
			// CF_PNL_Helix2
			// 
			CF_PNL_Helix2.BackColor = System.Drawing.Color.Red;
			CF_PNL_Helix2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			CF_PNL_Helix2.Location = new System.Drawing.Point (160, 60);
			CF_PNL_Helix2.Name = "CF_PNL_Helix2";
			CF_PNL_Helix2.Size = new System.Drawing.Size (32, 18);
			CF_PNL_Helix2.TabIndex = 0;
			CF_PNL_Helix2.Click += new System.EventHandler (CF_PNL_Helix2_Click);
			// 
			// CF_PNL_Helix1
			// 
			CF_PNL_Helix1.BackColor = System.Drawing.Color.Red;
			CF_PNL_Helix1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			CF_PNL_Helix1.Location = new System.Drawing.Point (160, 25);
			CF_PNL_Helix1.Name = "CF_PNL_Helix1";
			CF_PNL_Helix1.Size = new System.Drawing.Size (32, 18);
			CF_PNL_Helix1.TabIndex = 0;
			CF_PNL_Helix1.Click += new System.EventHandler (CF_PNL_Helix1_Click);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point (33, 28);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size (104, 12);
			label1.TabIndex = 1;
			label1.Text = "手前側ヘリックスの色";
			// 
			// CF_GBox_Model
			// 
			CF_GBox_Model.Controls.Add (CF_RBtn_Wire);
			CF_GBox_Model.Controls.Add (CF_RBtn_Std);
			CF_GBox_Model.Location = new System.Drawing.Point (12, 165);
			CF_GBox_Model.Name = "CF_GBox_Model";
			CF_GBox_Model.Size = new System.Drawing.Size (224, 71);
			CF_GBox_Model.TabIndex = 1;
			CF_GBox_Model.TabStop = false;
			CF_GBox_Model.Text = "モデルの設定";
			// 
			// CF_RBtn_Wire
			// 
			CF_RBtn_Wire.AutoSize = true;
			CF_RBtn_Wire.Location = new System.Drawing.Point (37, 43);
			CF_RBtn_Wire.Name = "CF_RBtn_Wire";
			CF_RBtn_Wire.Size = new System.Drawing.Size (88, 16);
			CF_RBtn_Wire.TabIndex = 0;
			CF_RBtn_Wire.TabStop = true;
			CF_RBtn_Wire.Text = "ワイヤフレーム";
			CF_RBtn_Wire.UseVisualStyleBackColor = true;
			// 
			// CF_RBtn_Std
			// 
			CF_RBtn_Std.AutoSize = true;
			CF_RBtn_Std.Location = new System.Drawing.Point (37, 21);
			CF_RBtn_Std.Name = "CF_RBtn_Std";
			CF_RBtn_Std.Size = new System.Drawing.Size (47, 16);
			CF_RBtn_Std.TabIndex = 0;
			CF_RBtn_Std.TabStop = true;
			CF_RBtn_Std.Text = "標準";
			CF_RBtn_Std.UseVisualStyleBackColor = true;
			// 
			// CF_Btn_OK
			// 
			CF_Btn_OK.Location = new System.Drawing.Point (26, 260);
			CF_Btn_OK.Name = "CF_Btn_OK";
			CF_Btn_OK.Size = new System.Drawing.Size (80, 27);
			CF_Btn_OK.TabIndex = 2;
			CF_Btn_OK.Text = "OK";
			CF_Btn_OK.UseVisualStyleBackColor = true;
			CF_Btn_OK.Click += new System.EventHandler (CF_Btn_OK_Click);
			// 
			// CF_Btn_Cancel
			// 
			CF_Btn_Cancel.Location = new System.Drawing.Point (140, 260);
			CF_Btn_Cancel.Name = "CF_Btn_Cancel";
			CF_Btn_Cancel.Size = new System.Drawing.Size (80, 27);
			CF_Btn_Cancel.TabIndex = 2;
			CF_Btn_Cancel.Text = "キャンセル";
			CF_Btn_Cancel.UseVisualStyleBackColor = true;
			CF_Btn_Cancel.Click += new System.EventHandler (CF_Btn_Cancel_Click);
			// 
			// ConfigForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (250, 299);
			this.Controls.Add (CF_Btn_Cancel);
			this.Controls.Add (CF_Btn_OK);
			this.Controls.Add (CF_GBox_Model);
			this.Controls.Add (CF_GBox_Color);
			// FixedToolWindow makes the window non-resizable, so the fixed pixel positions set
			// above stay valid.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ConfigForm";
			this.Text = "設定";
			CF_GBox_Color.ResumeLayout (false);
			CF_GBox_Color.PerformLayout ();
			CF_GBox_Model.ResumeLayout (false);
			CF_GBox_Model.PerformLayout ();
			this.ResumeLayout (false);
		}
		
		public ConfigForm ()
		{
			// InitializeComponent must run first because the lines below write to the panels and
			// radio buttons it creates. With the order swapped they would still be null.
			InitializeComponent ();
			
			st = new Settings ();
			st.LoadOptions ();
			// Settings holds colours as ARGB integers, and Color.FromArgb(int) takes alpha from
			// the top byte. For example, a stored unchecked 0xFFFF0000 becomes opaque red, the
			// same value ToArgb writes on OK.
			CF_PNL_Helix1.BackColor = Color.FromArgb (st.FrontHelixColor);
			CF_PNL_Helix2.BackColor = Color.FromArgb (st.BackHelixColor);
			CF_PNL_BgColor.BackColor = Color.FromArgb (st.BackGroundColor);
			// One radio button is always checked here, so the model group never opens with neither
			// selected and OK always has a definite answer.
			if (st.IsModelStandard == true)
				CF_RBtn_Std.Checked = true;
			else
				CF_RBtn_Wire.Checked = true;
		}
		private System.Windows.Forms.ColorDialog colorDialog1;
		/// <summary>
		/// Loaded in the constructor and reused by the OK handler, so any properties this form does
		/// not touch reach SaveOptions exactly as they were loaded.
		/// </summary>
		private Settings st;
		
		/// <summary>
		/// All three handlers reuse the same dialog without setting its Color first. It therefore
		/// opens showing the last colour picked in any panel, not the clicked panel's current
		/// colour.
		/// </summary>
		void CF_PNL_Helix1_Click (object sender, System.EventArgs e)
		{
			// Only an OK result changes the swatch. Cancelling the dialog leaves the panel's
			// previous colour.
			if (colorDialog1.ShowDialog () == DialogResult.OK) {
				CF_PNL_Helix1.BackColor = colorDialog1.Color;
			}
		}
		
		void CF_PNL_Helix2_Click (object sender, System.EventArgs e)
		{
			if (colorDialog1.ShowDialog () == DialogResult.OK) {
				CF_PNL_Helix2.BackColor = colorDialog1.Color;
			}
		}
		
		void CF_PNL_BgColor_Click (object sender, System.EventArgs e)
		{
			if (colorDialog1.ShowDialog () == DialogResult.OK) {
				CF_PNL_BgColor.BackColor = colorDialog1.Color;
			}
		}
		
		void CF_Btn_OK_Click (object sender, System.EventArgs e)
		{
			// ToArgb packs alpha, red, green and blue into one int; for example, Color.Red gives
			// unchecked 0xFFFF0000 (−65536). This is the form that this form's constructor and the
			// scene read back with Color.FromArgb.
			st.FrontHelixColor = CF_PNL_Helix1.BackColor.ToArgb ();
			st.BackHelixColor = CF_PNL_Helix2.BackColor.ToArgb ();
			st.BackGroundColor = CF_PNL_BgColor.BackColor.ToArgb ();
			if (CF_RBtn_Std.Checked == true) {
				st.IsModelStandard = true;
			} else
				st.IsModelStandard = false;
			// All four values are assigned to st before SaveOptions, so the save sees the new
			// choices. The form then closes itself without setting a DialogResult.
			st.SaveOptions ();
			this.Close ();
		}
		
		void CF_Btn_Cancel_Click (object sender, System.EventArgs e)
		{
			// st is left untouched, so the stored settings stay as they were and the panel changes
			// are lost with the form.
			this.Close ();
		}
		#endregion
	}
}
