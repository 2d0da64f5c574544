namespace Pelranix.BelteDex
{
    partial class BelteDexMainForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は <c>true</c>、破棄しない場合は <c>false</c>。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BelteDexMainForm));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timerScan = new System.Windows.Forms.Timer(this.components);
            this.listBoxLink = new System.Windows.Forms.ListBox();
            this.listBoxButton = new System.Windows.Forms.ListBox();
            this.listBoxPredict = new System.Windows.Forms.ListBox();
            this.listBoxMenu = new System.Windows.Forms.ListBox();
            this.listBoxText = new System.Windows.Forms.ListBox();
            this.listBoxFavorites = new System.Windows.Forms.ListBox();
            this.listBoxSelect = new System.Windows.Forms.ListBox();
            this.listBoxSelectOption = new System.Windows.Forms.ListBox();
            this.btnDecision = new System.Windows.Forms.Button();
            this.btnUrl = new System.Windows.Forms.Button();
            this.btnGoTopMenu = new System.Windows.Forms.Button();
            this.btnScanStart = new System.Windows.Forms.Button();
            this.btnScanStop = new System.Windows.Forms.Button();
            this.btnTimerWait = new System.Windows.Forms.Button();
            this.btnFontSize = new System.Windows.Forms.Button();
            this.btnTimerSameGroup = new System.Windows.Forms.Button();
            this.btnScanSpeed = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCfgChange = new System.Windows.Forms.Button();
            this.btnEndBrowser = new System.Windows.Forms.Button();
            this.btnStartBrowser = new System.Windows.Forms.Button();
            this.cmbKeyboard = new System.Windows.Forms.ComboBox();
            this.textScanSpeed = new System.Windows.Forms.TextBox();
            this.textTimerSameGroup = new System.Windows.Forms.TextBox();
            this.textFontSize = new System.Windows.Forms.TextBox();
            this.textTimerWait = new System.Windows.Forms.TextBox();
            this.textUrl = new System.Windows.Forms.TextBox();
            this.labelUrl = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panelDebug = new System.Windows.Forms.Panel();
            this.btnBold = new System.Windows.Forms.Button();
            this.listBoxSubMenu = new System.Windows.Forms.ListBox();
            this.listBoxFavoritesAddFile = new System.Windows.Forms.ListBox();
            this.listBoxBrowserFontSize = new System.Windows.Forms.ListBox();
            this.listBoxEncode = new System.Windows.Forms.ListBox();
            this.listBoxTaskChange = new System.Windows.Forms.ListBox();
            this.urlLabel = new System.Windows.Forms.Label();
            this.listBoxFavoritesDelFile = new System.Windows.Forms.ListBox();
            this.listBoxBrowserZoom = new System.Windows.Forms.ListBox();
            this.panelDebug.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(271, 84);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(685, 354);
            this.webBrowser1.TabIndex = 31;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.FileDownload += new System.EventHandler(this.webBrowser1_FileDownload);
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser1_NewWindow);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            this.webBrowser1.Resize += new System.EventHandler(this.webBrowser1_Resize);
            // 
            // timerScan
            // 
            this.timerScan.Interval = 1000;
            this.timerScan.Tick += new System.EventHandler(this.timerScan_Tick);
            // 
            // listBoxLink
            // 
            this.listBoxLink.FormattingEnabled = true;
            this.listBoxLink.ItemHeight = 12;
            this.listBoxLink.Location = new System.Drawing.Point(31, 84);
            this.listBoxLink.Name = "listBoxLink";
            this.listBoxLink.Size = new System.Drawing.Size(234, 28);
            this.listBoxLink.TabIndex = 12;
            this.listBoxLink.SelectedIndexChanged += new System.EventHandler(this.listBoxLink_SelectedIndexChanged);
            this.listBoxLink.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxLink.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxButton
            // 
            this.listBoxButton.FormattingEnabled = true;
            this.listBoxButton.ItemHeight = 12;
            this.listBoxButton.Location = new System.Drawing.Point(31, 118);
            this.listBoxButton.Name = "listBoxButton";
            this.listBoxButton.Size = new System.Drawing.Size(234, 28);
            this.listBoxButton.TabIndex = 13;
            this.listBoxButton.SelectedIndexChanged += new System.EventHandler(this.listBoxButton_SelectedIndexChanged);
            this.listBoxButton.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxPredict
            // 
            this.listBoxPredict.FormattingEnabled = true;
            this.listBoxPredict.ItemHeight = 12;
            this.listBoxPredict.Location = new System.Drawing.Point(31, 220);
            this.listBoxPredict.Name = "listBoxPredict";
            this.listBoxPredict.Size = new System.Drawing.Size(234, 28);
            this.listBoxPredict.TabIndex = 16;
            this.listBoxPredict.SelectedIndexChanged += new System.EventHandler(this.listBoxPredict_SelectedIndexChanged);
            this.listBoxPredict.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxPredict.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxMenu
            // 
            this.listBoxMenu.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.listBoxMenu.ForeColor = System.Drawing.Color.Red;
            this.listBoxMenu.FormattingEnabled = true;
            this.listBoxMenu.ItemHeight = 12;
            this.listBoxMenu.Location = new System.Drawing.Point(31, 50);
            this.listBoxMenu.Name = "listBoxMenu";
            this.listBoxMenu.Size = new System.Drawing.Size(234, 28);
            this.listBoxMenu.TabIndex = 11;
            this.listBoxMenu.SelectedIndexChanged += new System.EventHandler(this.listBoxMenu_SelectedIndexChanged);
            this.listBoxMenu.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxText
            // 
            this.listBoxText.FormattingEnabled = true;
            this.listBoxText.ItemHeight = 12;
            this.listBoxText.Location = new System.Drawing.Point(31, 152);
            this.listBoxText.Name = "listBoxText";
            this.listBoxText.Size = new System.Drawing.Size(234, 28);
            this.listBoxText.TabIndex = 14;
            this.listBoxText.SelectedIndexChanged += new System.EventHandler(this.listBoxText_SelectedIndexChanged);
            this.listBoxText.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxFavorites
            // 
            this.listBoxFavorites.FormattingEnabled = true;
            this.listBoxFavorites.ItemHeight = 12;
            this.listBoxFavorites.Location = new System.Drawing.Point(31, 186);
            this.listBoxFavorites.Name = "listBoxFavorites";
            this.listBoxFavorites.Size = new System.Drawing.Size(234, 28);
            this.listBoxFavorites.TabIndex = 15;
            this.listBoxFavorites.SelectedIndexChanged += new System.EventHandler(this.listBoxFavorites_SelectedIndexChanged);
            this.listBoxFavorites.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxFavorites.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxSelect
            // 
            this.listBoxSelect.FormattingEnabled = true;
            this.listBoxSelect.ItemHeight = 12;
            this.listBoxSelect.Location = new System.Drawing.Point(31, 254);
            this.listBoxSelect.Name = "listBoxSelect";
            this.listBoxSelect.Size = new System.Drawing.Size(234, 28);
            this.listBoxSelect.TabIndex = 17;
            this.listBoxSelect.SelectedIndexChanged += new System.EventHandler(this.listBoxSelect_SelectedIndexChanged);
            this.listBoxSelect.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxSelect.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxSelectOption
            // 
            this.listBoxSelectOption.FormattingEnabled = true;
            this.listBoxSelectOption.ItemHeight = 12;
            this.listBoxSelectOption.Location = new System.Drawing.Point(31, 288);
            this.listBoxSelectOption.Name = "listBoxSelectOption";
            this.listBoxSelectOption.Size = new System.Drawing.Size(234, 28);
            this.listBoxSelectOption.TabIndex = 18;
            this.listBoxSelectOption.SelectedIndexChanged += new System.EventHandler(this.listBoxSelectOption_SelectedIndexChanged);
            this.listBoxSelectOption.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxSelectOption.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // btnDecision
            // 
            this.btnDecision.Location = new System.Drawing.Point(436, 1);
            this.btnDecision.Name = "btnDecision";
            this.btnDecision.Size = new System.Drawing.Size(79, 41);
            this.btnDecision.TabIndex = 30;
            this.btnDecision.Text = "確定";
            this.btnDecision.UseVisualStyleBackColor = true;
            this.btnDecision.Click += new System.EventHandler(this.btnDecision_Click);
            // 
            // btnUrl
            // 
            this.btnUrl.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnUrl.Location = new System.Drawing.Point(515, 1);
            this.btnUrl.Name = "btnUrl";
            this.btnUrl.Size = new System.Drawing.Size(60, 23);
            this.btnUrl.TabIndex = 41;
            this.btnUrl.Text = "URL移動";
            this.btnUrl.UseVisualStyleBackColor = true;
            this.btnUrl.Click += new System.EventHandler(this.btnUrl_Click);
            // 
            // btnGoTopMenu
            // 
            this.btnGoTopMenu.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnGoTopMenu.Location = new System.Drawing.Point(515, 23);
            this.btnGoTopMenu.Name = "btnGoTopMenu";
            this.btnGoTopMenu.Size = new System.Drawing.Size(60, 23);
            this.btnGoTopMenu.TabIndex = 51;
            this.btnGoTopMenu.Text = "メニュー表示";
            this.btnGoTopMenu.UseVisualStyleBackColor = true;
            this.btnGoTopMenu.Click += new System.EventHandler(this.btnGoTopMenu_Click);
            // 
            // btnScanStart
            // 
            this.btnScanStart.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnScanStart.Location = new System.Drawing.Point(574, 1);
            this.btnScanStart.Name = "btnScanStart";
            this.btnScanStart.Size = new System.Drawing.Size(60, 23);
            this.btnScanStart.TabIndex = 52;
            this.btnScanStart.Text = "スキャン開始";
            this.btnScanStart.UseVisualStyleBackColor = true;
            this.btnScanStart.Click += new System.EventHandler(this.btnScanStart_Click);
            // 
            // btnScanStop
            // 
            this.btnScanStop.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnScanStop.Location = new System.Drawing.Point(574, 23);
            this.btnScanStop.Name = "btnScanStop";
            this.btnScanStop.Size = new System.Drawing.Size(60, 23);
            this.btnScanStop.TabIndex = 53;
            this.btnScanStop.Text = "スキャン停止";
            this.btnScanStop.UseVisualStyleBackColor = true;
            this.btnScanStop.Click += new System.EventHandler(this.btnScanStop_Click);
            // 
            // btnTimerWait
            // 
            this.btnTimerWait.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnTimerWait.Location = new System.Drawing.Point(742, 1);
            this.btnTimerWait.Name = "btnTimerWait";
            this.btnTimerWait.Size = new System.Drawing.Size(60, 23);
            this.btnTimerWait.TabIndex = 71;
            this.btnTimerWait.Text = "停止時間";
            this.btnTimerWait.UseVisualStyleBackColor = true;
            this.btnTimerWait.Click += new System.EventHandler(this.btnTimerWait_Click);
            // 
            // btnFontSize
            // 
            this.btnFontSize.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnFontSize.Location = new System.Drawing.Point(742, 23);
            this.btnFontSize.Name = "btnFontSize";
            this.btnFontSize.Size = new System.Drawing.Size(60, 23);
            this.btnFontSize.TabIndex = 81;
            this.btnFontSize.Text = "フォントサイズ";
            this.btnFontSize.UseVisualStyleBackColor = true;
            this.btnFontSize.Click += new System.EventHandler(this.btnFontSize_Click);
            // 
            // btnTimerSameGroup
            // 
            this.btnTimerSameGroup.Font = new System.Drawing.Font("MS UI Gothic", 6F);
            this.btnTimerSameGroup.Location = new System.Drawing.Point(633, 23);
            this.btnTimerSameGroup.Name = "btnTimerSameGroup";
            this.btnTimerSameGroup.Size = new System.Drawing.Size(60, 23);
            this.btnTimerSameGroup.TabIndex = 61;
            this.btnTimerSameGroup.Text = "繰り返し回数";
            this.btnTimerSameGroup.UseVisualStyleBackColor = true;
            this.btnTimerSameGroup.Click += new System.EventHandler(this.btnTimerSameGroup_Click);
            // 
            // btnScanSpeed
            // 
            this.btnScanSpeed.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnScanSpeed.Location = new System.Drawing.Point(633, 1);
            this.btnScanSpeed.Name = "btnScanSpeed";
            this.btnScanSpeed.Size = new System.Drawing.Size(60, 23);
            this.btnScanSpeed.TabIndex = 54;
            this.btnScanSpeed.Text = "スキャン速度";
            this.btnScanSpeed.UseVisualStyleBackColor = true;
            this.btnScanSpeed.Click += new System.EventHandler(this.btnScanSpeed_Click);
            // 
            // btnBack
            // 
            this.btnBack.Font = new System.Drawing.Font("MS UI Gothic", 6.75F);
            this.btnBack.Location = new System.Drawing.Point(890, 1);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(40, 23);
            this.btnBack.TabIndex = 101;
            this.btnBack.Text = "前選択";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Font = new System.Drawing.Font("MS UI Gothic", 6.75F);
            this.btnNext.Location = new System.Drawing.Point(890, 23);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(40, 23);
            this.btnNext.TabIndex = 102;
            this.btnNext.Text = "次選択";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCfgChange
            // 
            this.btnCfgChange.Font = new System.Drawing.Font("MS UI Gothic", 5F);
            this.btnCfgChange.Location = new System.Drawing.Point(1023, 1);
            this.btnCfgChange.Name = "btnCfgChange";
            this.btnCfgChange.Size = new System.Drawing.Size(40, 23);
            this.btnCfgChange.TabIndex = 113;
            this.btnCfgChange.Text = "キーボード";
            this.btnCfgChange.UseVisualStyleBackColor = true;
            this.btnCfgChange.Click += new System.EventHandler(this.btnCfgChange_Click);
            // 
            // btnEndBrowser
            // 
            this.btnEndBrowser.Font = new System.Drawing.Font("MS UI Gothic", 6F);
            this.btnEndBrowser.Location = new System.Drawing.Point(984, 1);
            this.btnEndBrowser.Name = "btnEndBrowser";
            this.btnEndBrowser.Size = new System.Drawing.Size(40, 23);
            this.btnEndBrowser.TabIndex = 112;
            this.btnEndBrowser.Text = "EndB";
            this.btnEndBrowser.UseVisualStyleBackColor = true;
            this.btnEndBrowser.Click += new System.EventHandler(this.btnEndBrowser_Click);
            // 
            // btnStartBrowser
            // 
            this.btnStartBrowser.Font = new System.Drawing.Font("MS UI Gothic", 6F);
            this.btnStartBrowser.Location = new System.Drawing.Point(945, 1);
            this.btnStartBrowser.Name = "btnStartBrowser";
            this.btnStartBrowser.Size = new System.Drawing.Size(40, 23);
            this.btnStartBrowser.TabIndex = 111;
            this.btnStartBrowser.Text = "StartB";
            this.btnStartBrowser.UseVisualStyleBackColor = true;
            this.btnStartBrowser.Click += new System.EventHandler(this.btnStartBrowser_Click);
            // 
            // cmbKeyboard
            // 
            this.cmbKeyboard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKeyboard.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.cmbKeyboard.FormattingEnabled = true;
            this.cmbKeyboard.Location = new System.Drawing.Point(945, 25);
            this.cmbKeyboard.Name = "cmbKeyboard";
            this.cmbKeyboard.Size = new System.Drawing.Size(118, 20);
            this.cmbKeyboard.TabIndex = 114;
            // 
            // textScanSpeed
            // 
            this.textScanSpeed.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textScanSpeed.Location = new System.Drawing.Point(693, 3);
            this.textScanSpeed.MaxLength = 5;
            this.textScanSpeed.Name = "textScanSpeed";
            this.textScanSpeed.Size = new System.Drawing.Size(30, 19);
            this.textScanSpeed.TabIndex = 55;
            // 
            // textTimerSameGroup
            // 
            this.textTimerSameGroup.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textTimerSameGroup.Location = new System.Drawing.Point(693, 25);
            this.textTimerSameGroup.MaxLength = 3;
            this.textTimerSameGroup.Name = "textTimerSameGroup";
            this.textTimerSameGroup.Size = new System.Drawing.Size(30, 19);
            this.textTimerSameGroup.TabIndex = 62;
            // 
            // textFontSize
            // 
            this.textFontSize.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textFontSize.Location = new System.Drawing.Point(802, 25);
            this.textFontSize.MaxLength = 5;
            this.textFontSize.Name = "textFontSize";
            this.textFontSize.Size = new System.Drawing.Size(30, 19);
            this.textFontSize.TabIndex = 82;
            // 
            // textTimerWait
            // 
            this.textTimerWait.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textTimerWait.Location = new System.Drawing.Point(802, 3);
            this.textTimerWait.MaxLength = 3;
            this.textTimerWait.Name = "textTimerWait";
            this.textTimerWait.Size = new System.Drawing.Size(30, 19);
            this.textTimerWait.TabIndex = 72;
            // 
            // textUrl
            // 
            this.textUrl.Location = new System.Drawing.Point(1, 0);
            this.textUrl.Name = "textUrl";
            this.textUrl.Size = new System.Drawing.Size(433, 19);
            this.textUrl.TabIndex = 40;
            this.textUrl.Text = "http://";
            // 
            // labelUrl
            // 
            this.labelUrl.Location = new System.Drawing.Point(1, 22);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Size = new System.Drawing.Size(433, 24);
            this.labelUrl.TabIndex = 201;
            this.labelUrl.Text = "labelUrl";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 6F);
            this.label1.Location = new System.Drawing.Point(723, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 16);
            this.label1.TabIndex = 202;
            this.label1.Text = "100\r\nms";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("MS UI Gothic", 8F);
            this.label3.Location = new System.Drawing.Point(832, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(14, 11);
            this.label3.TabIndex = 205;
            this.label3.Text = "pt";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 8F);
            this.label4.Location = new System.Drawing.Point(723, 28);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 11);
            this.label4.TabIndex = 203;
            this.label4.Text = "回";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("MS UI Gothic", 6F);
            this.label2.Location = new System.Drawing.Point(832, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 16);
            this.label2.TabIndex = 204;
            this.label2.Text = "100\r\nms";
            // 
            // panelDebug
            // 
            this.panelDebug.Controls.Add(this.btnBold);
            this.panelDebug.Controls.Add(this.btnDecision);
            this.panelDebug.Controls.Add(this.btnUrl);
            this.panelDebug.Controls.Add(this.btnGoTopMenu);
            this.panelDebug.Controls.Add(this.btnScanStart);
            this.panelDebug.Controls.Add(this.btnScanStop);
            this.panelDebug.Controls.Add(this.btnTimerWait);
            this.panelDebug.Controls.Add(this.btnFontSize);
            this.panelDebug.Controls.Add(this.btnTimerSameGroup);
            this.panelDebug.Controls.Add(this.btnScanSpeed);
            this.panelDebug.Controls.Add(this.btnBack);
            this.panelDebug.Controls.Add(this.btnNext);
            this.panelDebug.Controls.Add(this.btnCfgChange);
            this.panelDebug.Controls.Add(this.btnEndBrowser);
            this.panelDebug.Controls.Add(this.btnStartBrowser);
            this.panelDebug.Controls.Add(this.cmbKeyboard);
            this.panelDebug.Controls.Add(this.textScanSpeed);
            this.panelDebug.Controls.Add(this.textTimerSameGroup);
            this.panelDebug.Controls.Add(this.textFontSize);
            this.panelDebug.Controls.Add(this.textTimerWait);
            this.panelDebug.Controls.Add(this.label1);
            this.panelDebug.Controls.Add(this.label3);
            this.panelDebug.Controls.Add(this.label4);
            this.panelDebug.Controls.Add(this.label2);
            this.panelDebug.Controls.Add(this.textUrl);
            this.panelDebug.Controls.Add(this.labelUrl);
            this.panelDebug.Location = new System.Drawing.Point(-3, 1);
            this.panelDebug.Name = "panelDebug";
            this.panelDebug.Size = new System.Drawing.Size(1065, 71);
            this.panelDebug.TabIndex = 300;
            // 
            // btnBold
            // 
            this.btnBold.Font = new System.Drawing.Font("MS UI Gothic", 6.75F);
            this.btnBold.Location = new System.Drawing.Point(850, 1);
            this.btnBold.Name = "btnBold";
            this.btnBold.Size = new System.Drawing.Size(40, 23);
            this.btnBold.TabIndex = 91;
            this.btnBold.Text = "太字";
            this.btnBold.UseVisualStyleBackColor = true;
            this.btnBold.Click += new System.EventHandler(this.btnBold_Click);
            // 
            // listBoxSubMenu
            // 
            this.listBoxSubMenu.ForeColor = System.Drawing.Color.Fuchsia;
            this.listBoxSubMenu.FormattingEnabled = true;
            this.listBoxSubMenu.ItemHeight = 12;
            this.listBoxSubMenu.Location = new System.Drawing.Point(31, 322);
            this.listBoxSubMenu.Name = "listBoxSubMenu";
            this.listBoxSubMenu.Size = new System.Drawing.Size(234, 28);
            this.listBoxSubMenu.TabIndex = 19;
            this.listBoxSubMenu.SelectedIndexChanged += new System.EventHandler(this.listBoxSubMenu_SelectedIndexChanged);
            this.listBoxSubMenu.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxSubMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxFavoritesAddFile
            // 
            this.listBoxFavoritesAddFile.FormattingEnabled = true;
            this.listBoxFavoritesAddFile.ItemHeight = 12;
            this.listBoxFavoritesAddFile.Location = new System.Drawing.Point(31, 356);
            this.listBoxFavoritesAddFile.Name = "listBoxFavoritesAddFile";
            this.listBoxFavoritesAddFile.Size = new System.Drawing.Size(234, 28);
            this.listBoxFavoritesAddFile.TabIndex = 20;
            this.listBoxFavoritesAddFile.SelectedIndexChanged += new System.EventHandler(this.listBoxFavoritesAddFile_SelectedIndexChanged);
            this.listBoxFavoritesAddFile.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxFavoritesAddFile.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxBrowserFontSize
            // 
            this.listBoxBrowserFontSize.FormattingEnabled = true;
            this.listBoxBrowserFontSize.ItemHeight = 12;
            this.listBoxBrowserFontSize.Location = new System.Drawing.Point(31, 390);
            this.listBoxBrowserFontSize.Name = "listBoxBrowserFontSize";
            this.listBoxBrowserFontSize.Size = new System.Drawing.Size(234, 28);
            this.listBoxBrowserFontSize.TabIndex = 21;
            this.listBoxBrowserFontSize.SelectedIndexChanged += new System.EventHandler(this.listBoxBrowserFontSize_SelectedIndexChanged);
            this.listBoxBrowserFontSize.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxBrowserFontSize.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxEncode
            // 
            this.listBoxEncode.FormattingEnabled = true;
            this.listBoxEncode.ItemHeight = 12;
            this.listBoxEncode.Location = new System.Drawing.Point(31, 424);
            this.listBoxEncode.Name = "listBoxEncode";
            this.listBoxEncode.Size = new System.Drawing.Size(234, 28);
            this.listBoxEncode.TabIndex = 22;
            this.listBoxEncode.SelectedIndexChanged += new System.EventHandler(this.listBoxEncode_SelectedIndexChanged);
            this.listBoxEncode.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxEncode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxTaskChange
            // 
            this.listBoxTaskChange.FormattingEnabled = true;
            this.listBoxTaskChange.ItemHeight = 12;
            this.listBoxTaskChange.Location = new System.Drawing.Point(31, 458);
            this.listBoxTaskChange.Name = "listBoxTaskChange";
            this.listBoxTaskChange.Size = new System.Drawing.Size(234, 28);
            this.listBoxTaskChange.TabIndex = 23;
            this.listBoxTaskChange.SelectedIndexChanged += new System.EventHandler(this.listBoxTaskChange_SelectedIndexChanged);
            this.listBoxTaskChange.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxTaskChange.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // urlLabel
            // 
            this.urlLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.urlLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.urlLabel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.urlLabel.Location = new System.Drawing.Point(271, 1);
            this.urlLabel.Name = "urlLabel";
            this.urlLabel.Size = new System.Drawing.Size(791, 18);
            this.urlLabel.TabIndex = 301;
            // 
            // listBoxFavoritesDelFile
            // 
            this.listBoxFavoritesDelFile.FormattingEnabled = true;
            this.listBoxFavoritesDelFile.ItemHeight = 12;
            this.listBoxFavoritesDelFile.Location = new System.Drawing.Point(31, 492);
            this.listBoxFavoritesDelFile.Name = "listBoxFavoritesDelFile";
            this.listBoxFavoritesDelFile.Size = new System.Drawing.Size(234, 28);
            this.listBoxFavoritesDelFile.TabIndex = 302;
            this.listBoxFavoritesDelFile.SelectedIndexChanged += new System.EventHandler(this.listBoxFavoritesDelFile_SelectedIndexChanged);
            this.listBoxFavoritesDelFile.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxFavoritesDelFile.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // listBoxBrowserZoom
            // 
            this.listBoxBrowserZoom.FormattingEnabled = true;
            this.listBoxBrowserZoom.ItemHeight = 12;
            this.listBoxBrowserZoom.Location = new System.Drawing.Point(31, 526);
            this.listBoxBrowserZoom.Name = "listBoxBrowserZoom";
            this.listBoxBrowserZoom.Size = new System.Drawing.Size(234, 28);
            this.listBoxBrowserZoom.TabIndex = 303;
            this.listBoxBrowserZoom.SelectedIndexChanged += new System.EventHandler(this.listBoxBrowserZoom_SelectedIndexChanged);
            this.listBoxBrowserZoom.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            this.listBoxBrowserZoom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox_KeyDown);
            // 
            // BelteDexMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1068, 565);
            this.Controls.Add(this.listBoxBrowserZoom);
            this.Controls.Add(this.listBoxFavoritesDelFile);
            this.Controls.Add(this.urlLabel);
            this.Controls.Add(this.listBoxTaskChange);
            this.Controls.Add(this.listBoxEncode);
            this.Controls.Add(this.listBoxBrowserFontSize);
            this.Controls.Add(this.listBoxFavoritesAddFile);
            this.Controls.Add(this.listBoxSubMenu);
            this.Controls.Add(this.listBoxSelectOption);
            this.Controls.Add(this.listBoxSelect);
            this.Controls.Add(this.listBoxFavorites);
            this.Controls.Add(this.listBoxText);
            this.Controls.Add(this.listBoxMenu);
            this.Controls.Add(this.listBoxPredict);
            this.Controls.Add(this.listBoxButton);
            this.Controls.Add(this.listBoxLink);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.panelDebug);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "BelteDexMainForm";
            this.Text = "BelteDex";
            this.Activated += new System.EventHandler(this.BelteDexMainForm_Activated);
            this.Deactivate += new System.EventHandler(this.BelteDexMainForm_Deactivate);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BelteDexMainForm_FormClosed);
            this.Load += new System.EventHandler(this.BelteDexMainForm_Load);
            this.LocationChanged += new System.EventHandler(this.BelteDexMainForm_LocationChanged);
            this.VisibleChanged += new System.EventHandler(this.BelteDexMainForm_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BelteDexMainForm_KeyDown);
            this.Leave += new System.EventHandler(this.BelteDexMainForm_Leave);
            this.Move += new System.EventHandler(this.BelteDexMainForm_Move);
            this.Resize += new System.EventHandler(this.BelteDexMainForm_Resize);
            this.panelDebug.ResumeLayout(false);
            this.panelDebug.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.TextBox textUrl;
        private System.Windows.Forms.Button btnDecision;
        private System.Windows.Forms.ListBox listBoxLink;
        private System.Windows.Forms.Timer timerScan;
        private System.Windows.Forms.ListBox listBoxButton;
        private System.Windows.Forms.ListBox listBoxPredict;
        private System.Windows.Forms.ListBox listBoxMenu;
        private System.Windows.Forms.Button btnScanStart;
        private System.Windows.Forms.Label labelUrl;
        private System.Windows.Forms.ListBox listBoxText;
        private System.Windows.Forms.ListBox listBoxFavorites;
        private System.Windows.Forms.Button btnScanStop;
        private System.Windows.Forms.Button btnUrl;
        private System.Windows.Forms.Button btnGoTopMenu;
        private System.Windows.Forms.Button btnTimerWait;
        private System.Windows.Forms.Button btnFontSize;
        private System.Windows.Forms.Button btnTimerSameGroup;
        private System.Windows.Forms.Button btnScanSpeed;
        private System.Windows.Forms.TextBox textScanSpeed;
        private System.Windows.Forms.TextBox textTimerSameGroup;
        private System.Windows.Forms.TextBox textFontSize;
        private System.Windows.Forms.TextBox textTimerWait;
        private System.Windows.Forms.Button btnCfgChange;
        private System.Windows.Forms.ComboBox cmbKeyboard;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnEndBrowser;
        private System.Windows.Forms.Button btnStartBrowser;
        private System.Windows.Forms.ListBox listBoxSelect;
        private System.Windows.Forms.ListBox listBoxSelectOption;
        private System.Windows.Forms.Panel panelDebug;
        private System.Windows.Forms.ListBox listBoxSubMenu;
        private System.Windows.Forms.ListBox listBoxFavoritesAddFile;
        private System.Windows.Forms.Button btnBold;
        private System.Windows.Forms.ListBox listBoxBrowserFontSize;
        private System.Windows.Forms.ListBox listBoxEncode;
        private System.Windows.Forms.ListBox listBoxTaskChange;
        private System.Windows.Forms.Label urlLabel;
        private System.Windows.Forms.ListBox listBoxFavoritesDelFile;
        private System.Windows.Forms.ListBox listBoxBrowserZoom;
    }
}
