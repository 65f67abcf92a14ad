/*
 * Collects one server entry in a dialog and hands it back to the calling settings form. The entry
 * has a code of up to four single-character boxes, a hostname or IP, an API key and an optional
 * extra system. The two constructors pick add or edit mode through a static flag, and edit mode
 * prefills the boxes from an existing entry array. Confirm checks the required fields, builds a
 * four-element array and passes it to ServerEditOld or ServerAddNew before closing. Typing in a
 * code box moves focus forward, and Backspace in an empty box moves it back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalneVex;

public class ServerConf : Form
{
    /// <summary>
    /// Static, so it is shared by every instance; each constructor overwrites it and Confirm_Click
    /// reads the last value set.
    /// </summary>
    private static bool editServerEntry;
    private string[] serverListEntry;
    private ServiceConf mainForm;
    private IContainer components;
    private TextBox GalviLioIDText;
    private Label labelGalviLioServerNameOrIP;
    private TextBox ServerIDCode4;
    private TextBox ServerIDCode3;
    private TextBox ServerIDCode2;
    private TextBox ServerIDCode1;
    private Label labelPrintServerCode;
    private TextBox GalviLioAPIKey;
    private Label labelAPIKey;
    private Label labelAsteriskName;
    private Label labelAsteriskCode;
    private Label labelAsteriskKey;
    private Button confirmServer;
    private Button cancelServer;
    private TextBox GalviLioSetSys;
    private Label labelAdditionalGalviLioSystem;

    public ServerConf(Form callingForm)
    {
        this.mainForm = callingForm as ServiceConf;
        this.InitializeComponent();
        this.ControlBox = false;
        this.Text = "Add Server";
        ServerConf.editServerEntry = false;
    }

    public ServerConf(Form callingForm, string[] serverListLine)
    {
        this.mainForm = callingForm as ServiceConf;
        Activate();
        this.InitializeComponent();
        this.ControlBox = false;
        this.Text = "Edit Server";
        ServerConf.editServerEntry = true;
        this.serverListEntry = serverListLine;
        // Must run after serverListEntry is assigned on the line above, since SetOldValues reads
        // it.
        this.SetOldValues();
    }

    private void Confirm_Click(object sender, EventArgs e)
    {
        if (!this.checkFormCompleted())
            return;
        // Order is code, host, key, extra system, the same indices SetOldValues reads back.
        string[] tempConfigList = new string[] { this.GetServerCode(), this.GalviLioIDText.Text, this.GalviLioAPIKey.Text, this.GalviLioSetSys.Text };
        if (ServerConf.editServerEntry)
            this.mainForm.ServerEditOld(tempConfigList);
        else
            this.mainForm.ServerAddNew(tempConfigList);
        Close();
    }

    private void Cancel_click(object sender, EventArgs e) => Close();

    private void SetOldValues()
    {
        // A code "AB" fills boxes 1 and 2 and leaves 3 and 4 empty; characters past the fourth are
        // dropped.
        var code = serverListEntry[0].ToCharArray();
        if (code.Length != 0)
            ServerIDCode1.Text = char.ToString(code[0]);
        if (code.Length > 1)
            ServerIDCode2.Text = char.ToString(code[1]);
        if (code.Length > 2)
            ServerIDCode3.Text = char.ToString(code[2]);
        if (code.Length > 3)
            ServerIDCode4.Text = char.ToString(code[3]);
        this.GalviLioIDText.Text = this.serverListEntry[1].ToString();
        this.GalviLioAPIKey.Text = this.serverListEntry[2].ToString();
        // Entries with only three elements leave the extra-system box empty.
        if (serverListEntry.Length > 3)
            this.GalviLioSetSys.Text = this.serverListEntry[3].ToString();
    }

    /// <summary>
    /// Setting Text in code also raises TextChanged, so prefilling moves focus along too; selecting
    /// the next box's text lets a typed character replace it under MaxLength 1.
    /// </summary>
    private void ServerIDCode1_TextChanged(object sender, EventArgs e)
    {
        if (this.ServerIDCode1.Text.Length <= 0)
            return;
        this.ServerIDCode2.Focus();
        this.ServerIDCode2.SelectionStart = 0;
        this.ServerIDCode2.SelectionLength = this.ServerIDCode2.Text.Length;
    }

    private void ServerIDCode2_TextChanged(object sender, EventArgs e)
    {
        if (this.ServerIDCode2.Text.Length <= 0)
            return;
        this.ServerIDCode3.Focus();
        this.ServerIDCode3.SelectionStart = 0;
        this.ServerIDCode3.SelectionLength = this.ServerIDCode3.Text.Length;
    }

    private void ServerIDCode3_TextChanged(object sender, EventArgs e)
    {
        if (this.ServerIDCode3.Text.Length <= 0)
            return;
        this.ServerIDCode4.Focus();
        this.ServerIDCode4.SelectionStart = 0;
        this.ServerIDCode4.SelectionLength = this.ServerIDCode4.Text.Length;
    }

    private bool checkFormCompleted()
    {
        // Host and key must contain a non-space character, the code must not be blank, and the
        // extra system is never checked.
        return this.GetServerCode().Length > 0 && this.GalviLioIDText.Text != null && GalviLioIDText.Text.Trim().Length > 0 &&
               this.GalviLioAPIKey.Text != null && this.GalviLioAPIKey.Text.Trim().Length > 0;
    }

    private string GetServerCode()
    {
        // Empty boxes close up, so "A", "", "C", "" gives "AC"; Trim only strips spaces at the
        // ends.
        return (this.ServerIDCode1.Text + this.ServerIDCode2.Text + this.ServerIDCode3.Text + this.ServerIDCode4.Text).Trim();
    }

    /// <summary>
    /// The first box has no KeyUp handler, so Backspace there goes nowhere.
    /// </summary>
    private void ServerIDCode2_KeyUp(object sender, KeyEventArgs e)
    {
        if (sender is not TextBox txtControl)
            return;
        if (e.KeyCode == Keys.Back && txtControl.Text.Length == 0)
            this.ServerIDCode1.Focus();
    }

    private void ServerIDCode3_KeyUp(object sender, KeyEventArgs e)
    {
        if (sender is not TextBox txtControl)
            return;
        if (e.KeyCode == Keys.Back && txtControl.Text.Length == 0)
            this.ServerIDCode2.Focus();
    }

    private void ServerIDCode4_KeyUp(object sender, KeyEventArgs e)
    {
        if (sender is not TextBox txtControl)
            return;
        if (e.KeyCode == Keys.Back && txtControl.Text.Length == 0)
            this.ServerIDCode3.Focus();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Code boxes take one character each and show letters as uppercase.
    /// </summary>
    private void InitializeComponent()
    {
        this.GalviLioIDText = new TextBox();
        this.labelGalviLioServerNameOrIP = new Label();
        this.ServerIDCode4 = new TextBox();
        this.ServerIDCode3 = new TextBox();
        this.ServerIDCode2 = new TextBox();
        this.ServerIDCode1 = new TextBox();
        this.labelPrintServerCode = new Label();
        this.GalviLioAPIKey = new TextBox();
        this.labelAPIKey = new Label();
        this.labelAsteriskName = new Label();
        this.labelAsteriskCode = new Label();
        this.labelAsteriskKey = new Label();
        this.confirmServer = new Button();
        this.cancelServer = new Button();
        this.GalviLioSetSys = new TextBox();
        this.labelAdditionalGalviLioSystem = new Label();
        this.SuspendLayout();
        // 
        // GalviLioIDText
        // 
        this.GalviLioIDText.Location = new Point(15, 33);
        this.GalviLioIDText.Name = "GalviLioIDText";
        this.GalviLioIDText.Size = new Size(315, 23);
        this.GalviLioIDText.TabIndex = 3;
        // 
        // labelGalviLioServerNameOrIP
        // 
        this.labelGalviLioServerNameOrIP.AutoSize = true;
        this.labelGalviLioServerNameOrIP.Location = new Point(15, 12);
        this.labelGalviLioServerNameOrIP.Name = "labelGalviLioServerNameOrIP";
        this.labelGalviLioServerNameOrIP.Size = new Size(129, 15);
        this.labelGalviLioServerNameOrIP.TabIndex = 992;
        this.labelGalviLioServerNameOrIP.Text = "GalviLio Server Hostname or IP";
        // 
        // ServerIDCode4
        // 
        this.ServerIDCode4.Location = new Point(94, 85);
        this.ServerIDCode4.MaxLength = 1;
        this.ServerIDCode4.Name = "ServerIDCode4";
        this.ServerIDCode4.Size = new Size(21, 23);
        this.ServerIDCode4.TabIndex = 996;
        this.ServerIDCode4.CharacterCasing = CharacterCasing.Upper;
        this.ServerIDCode4.KeyUp += this.ServerIDCode4_KeyUp;
        // 
        // ServerIDCode3
        // 
        this.ServerIDCode3.Location = new Point(67, 85);
        this.ServerIDCode3.MaxLength = 1;
        this.ServerIDCode3.Name = "ServerIDCode3";
        this.ServerIDCode3.Size = new Size(21, 23);
        this.ServerIDCode3.TabIndex = 995;
        this.ServerIDCode3.CharacterCasing = CharacterCasing.Upper;
        this.ServerIDCode3.TextChanged += this.ServerIDCode3_TextChanged;
        this.ServerIDCode3.KeyUp += this.ServerIDCode3_KeyUp;
        // 
        // ServerIDCode2
        // 
        this.ServerIDCode2.Location = new Point(40, 85);
        this.ServerIDCode2.MaxLength = 1;
        this.ServerIDCode2.Name = "ServerIDCode2";
        this.ServerIDCode2.Size = new Size(21, 23);
        this.ServerIDCode2.TabIndex = 994;
        this.ServerIDCode2.CharacterCasing = CharacterCasing.Upper;
        this.ServerIDCode2.TextChanged += this.ServerIDCode2_TextChanged;
        this.ServerIDCode2.KeyUp += this.ServerIDCode2_KeyUp;
        // 
        // ServerIDCode1
        // 
        this.ServerIDCode1.Location = new Point(15, 85);
        this.ServerIDCode1.MaxLength = 1;
        this.ServerIDCode1.Name = "ServerIDCode1";
        this.ServerIDCode1.Size = new Size(21, 23);
        this.ServerIDCode1.TabIndex = 993;
        this.ServerIDCode1.CharacterCasing = CharacterCasing.Upper;
        this.ServerIDCode1.TextChanged += this.ServerIDCode1_TextChanged;
        // 
        // labelPrintServerCode
        // 
        this.labelPrintServerCode.AutoSize = true;
        this.labelPrintServerCode.Location = new Point(15, 67);
        this.labelPrintServerCode.Name = "labelPrintServerCode";
        this.labelPrintServerCode.Size = new Size(98, 15);
        this.labelPrintServerCode.TabIndex = 997;
        this.labelPrintServerCode.Text = "Print Server Code";
        // 
        // GalviLioAPIKey
        // 
        this.GalviLioAPIKey.Location = new Point(15, 143);
        this.GalviLioAPIKey.Name = "GalviLioAPIKey";
        this.GalviLioAPIKey.Size = new Size(315, 23);
        this.GalviLioAPIKey.TabIndex = 998;
        // 
        // labelAPIKey
        // 
        this.labelAPIKey.AutoSize = true;
        this.labelAPIKey.Location = new Point(15, 123);
        this.labelAPIKey.Name = "labelAPIKey";
        this.labelAPIKey.Size = new Size(47, 15);
        this.labelAPIKey.TabIndex = 999;
        this.labelAPIKey.Text = "API Key";
        // 
        // labelAsteriskName
        // 
        this.labelAsteriskName.AutoSize = true;
        this.labelAsteriskName.Font = new Font("Segoe UI", 12f, FontStyle.Bold, GraphicsUnit.Point);
        this.labelAsteriskName.ForeColor = Color.Red;
        this.labelAsteriskName.Location = new Point(150, 10);
        this.labelAsteriskName.Name = "labelAsteriskName";
        this.labelAsteriskName.Size = new Size(17, 21);
        this.labelAsteriskName.TabIndex = 1000;
        this.labelAsteriskName.Text = "*";
        // 
        // labelAsteriskCode
        // 
        this.labelAsteriskCode.AutoSize = true;
        this.labelAsteriskCode.Font = new Font("Segoe UI", 12f, FontStyle.Bold, GraphicsUnit.Point);
        this.labelAsteriskCode.ForeColor = Color.Red;
        this.labelAsteriskCode.Location = new Point(121, 65);
        this.labelAsteriskCode.Name = "labelAsteriskCode";
        this.labelAsteriskCode.Size = new Size(17, 21);
        this.labelAsteriskCode.TabIndex = 1001;
        this.labelAsteriskCode.Text = "*";
        // 
        // labelAsteriskKey
        // 
        this.labelAsteriskKey.AutoSize = true;
        this.labelAsteriskKey.BackColor = Color.Transparent;
        this.labelAsteriskKey.Font = new Font("Segoe UI", 12f, FontStyle.Bold, GraphicsUnit.Point);
        this.labelAsteriskKey.ForeColor = Color.Red;
        this.labelAsteriskKey.Location = new Point(67, 121);
        this.labelAsteriskKey.Name = "labelAsteriskKey";
        this.labelAsteriskKey.Size = new Size(17, 21);
        this.labelAsteriskKey.TabIndex = 1002;
        this.labelAsteriskKey.Text = "*";
        // 
        // confirmServer
        // 
        this.confirmServer.Location = new Point(255, 230);
        this.confirmServer.Name = "confirmServer";
        this.confirmServer.Size = new Size(75, 23);
        this.confirmServer.TabIndex = 1003;
        this.confirmServer.Text = "Confirm";
        this.confirmServer.UseVisualStyleBackColor = true;
        this.confirmServer.Click += this.Confirm_Click;
        // 
        // cancelServer
        // 
        this.cancelServer.Location = new Point(174, 230);
        this.cancelServer.Name = "cancelServer";
        this.cancelServer.Size = new Size(75, 23);
        this.cancelServer.TabIndex = 1004;
        this.cancelServer.Text = "Cancel";
        this.cancelServer.UseVisualStyleBackColor = true;
        this.cancelServer.Click += this.Cancel_click;
        // 
        // GalviLioSetSys
        // 
        this.GalviLioSetSys.Location = new Point(15, 199);
        this.GalviLioSetSys.Name = "GalviLioSetSys";
        this.GalviLioSetSys.Size = new Size(315, 23);
        this.GalviLioSetSys.TabIndex = 1005;
        // 
        // labelAdditionalGalviLioSystem
        // 
        this.labelAdditionalGalviLioSystem.AutoSize = true;
        this.labelAdditionalGalviLioSystem.Location = new Point(15, 181);
        this.labelAdditionalGalviLioSystem.Name = "labelAdditionalGalviLioSystem";
        this.labelAdditionalGalviLioSystem.Size = new Size(236, 15);
        this.labelAdditionalGalviLioSystem.TabIndex = 1006;
        this.labelAdditionalGalviLioSystem.Text = "Additional GalviLio System to Check (optional)";
        // 
        // ServerConf
        // 
        this.AutoScaleDimensions = new SizeF(7f, 15f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(344, 261);
        this.Controls.Add(this.labelAdditionalGalviLioSystem);
        this.Controls.Add(this.GalviLioSetSys);
        this.Controls.Add(this.cancelServer);
        this.Controls.Add(this.confirmServer);
        this.Controls.Add(this.GalviLioAPIKey);
        this.Controls.Add(this.labelAsteriskKey);
        this.Controls.Add(this.labelAsteriskCode);
        this.Controls.Add(this.labelAsteriskName);
        this.Controls.Add(this.labelAPIKey);
        this.Controls.Add(this.ServerIDCode4);
        this.Controls.Add(this.ServerIDCode3);
        this.Controls.Add(this.ServerIDCode2);
        this.Controls.Add(this.ServerIDCode1);
        this.Controls.Add(this.labelPrintServerCode);
        this.Controls.Add(this.labelGalviLioServerNameOrIP);
        this.Controls.Add(this.GalviLioIDText);
        this.Name = "ServerConf";
        this.Text = "ServerConf";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
