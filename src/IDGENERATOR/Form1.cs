/*
 * Shows a window whose New button turns the text box contents into three identifiers and writes
 * them into the label: a time-based v1, and MD5 (v3) and SHA-1 (v5) name-based ones under
 * Module.NameSpace_DNS. The label also shows a comparison result, and Exit closes the form.
 */
namespace IDGENERATOR;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public partial class Form1 : Form {
	private TextBox textBox1;
	private Label label1;
	private Button button1;
	private Button button2;
	private Container components;

	public Form1() {
		InitializeComponent();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		textBox1 = new TextBox();
		label1 = new Label();
		button1 = new Button();
		button2 = new Button();
		SuspendLayout();
		textBox1.Location = new Point(40, 24);
		textBox1.Name = "textBox1";
		textBox1.Size = new Size(184, 20);
		textBox1.TabIndex = 0;
		textBox1.Text = "Input your text here";
		label1.Location = new Point(40, 136);
		label1.Name = "label1";
		label1.Size = new Size(224, 176);
		label1.TabIndex = 1;
		label1.Text = "Guid output";
		button1.Location = new Point(328, 24);
		button1.Name = "button1";
		button1.TabIndex = 2;
		button1.Text = "New";
		button1.Click += new EventHandler(button1_Click);
		button2.Location = new Point(328, 72);
		button2.Name = "button2";
		button2.TabIndex = 3;
		button2.Text = "Exit";
		button2.Click += new EventHandler(button2_Click);
		AutoScaleBaseSize = new Size(5, 13);
		ClientSize = new Size(432, 354);
		Controls.Add(button2);
		Controls.Add(button1);
		Controls.Add(label1);
		Controls.Add(textBox1);
		Name = "Form1";
		Text = "GUID Generator";
		ResumeLayout(false);
	}

	/// <summary>
	/// The text's bytes come from the system default encoding and stay pinned only while both hash
	/// calls read them; the same namespace and bytes always give the same v3 and v5 values.
	/// </summary>
	private unsafe void button1_Click(object sender, EventArgs e) {
		uuid_t u, v3, v5, ns = Module.NameSpace_DNS;
		byte[] name = System.Text.Encoding.Default.GetBytes(textBox1.Text);
		Module.uuid_create(&u);
		fixed (byte* p = name) {
			Module.uuid_create_md5_from_name(&v3, ns, p, name.Length);
			Module.uuid_create_sha1_from_name(&v5, ns, p, name.Length);
		}
		// Each 16-byte uuid_t is reinterpreted as a Guid for printing; compare shows
		// uuid_compare's -1, 0 or 1 for the new v1 value against the namespace.
		label1.Text = "v1: " + *(Guid*)&u + "\ncompare: " + Module.uuid_compare(&u, &ns) + "\nv3: " + *(Guid*)&v3 + "\nv5: " + *(Guid*)&v5;
	}

	private void button2_Click(object sender, EventArgs e) {
		Close();
	}
}
