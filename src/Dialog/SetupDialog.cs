using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GALRANIA.Common;
using System.IO;

using CB_Box.Box;
using TalneVel.Setup;

namespace TalneVel.Dialog
{
	internal class SetupDialog : System.Windows.Forms.Form
	{
		internal SetupDialog( GALRANIA.Common.Kofax.KfxReleaseSettings releaseSettings, CB_Box.Box.ConnectionSettings connectionSettings )
		{
			InitializeComponent();

			ConnectionSettings = connectionSettings;

			m_Caller = releaseSettings.Caller;

			this.BackColor = GALRANIA.Common.Utilities.BackgroundColor;

			lstTifFormat.Items.AddRange( releaseSettings.ImageMultiPageFileFormats );

			m_DocumentIndexFields = releaseSettings.DocumentIndexFields;

			// Each index field gets "@" plus its own name as its sample value. These values feed
			// the menus and the preview.
			m_IndexFieldValues = m_DocumentIndexFields.Select( field => new GALRANIA.Common.Kofax.KfxIndexValue( field.Name, "@" + field.Name ) ).ToArray();

			EvaluateFileName.Instance.UpdateMenu( popupMenuFileName, new EventHandler( popupMenuFileName_ItemClick ), m_IndexFieldValues );

			EvaluateDateFormat.Instance.UpdateMenu( popupMenuDateFormat, new EventHandler( popupMenuDateFormat_ItemClick ), m_IndexFieldValues );

			// The time is fixed once so that the preview stays stable while the dialog is open.
			m_SetupStart = DateTime.Now;

			// The leading empty entry allows the description to be left unset.
			List<string> descriptionFields = new List<string>() { string.Empty };

			descriptionFields.AddRange( releaseSettings.DocumentIndexFields.Select( field => field.Name ) );

			lstDescription.Items.AddRange( descriptionFields.ToArray() );
		}

		private readonly GALRANIA.Common.Kofax.KfxIndexField[] m_DocumentIndexFields = new GALRANIA.Common.Kofax.KfxIndexField[0];
		private readonly GALRANIA.Common.Kofax.KfxIndexValue[] m_IndexFieldValues = new GALRANIA.Common.Kofax.KfxIndexValue[0];

		private string m_CaptionFormat;

		private readonly GALRANIA.Common.Kofax.KfxApplication m_Caller;
		private bool m_Production;

		private string m_TemplateName;

		private readonly DateTime m_SetupStart;

		private string[] m_TemplateFields = new string[0];

		private readonly CB_Box.Box.BoxConnector m_Box = new CB_Box.Box.BoxConnector();

		private CB_Box.Box.ConnectionSettings m_ConnectionSettings;

		private System.ComponentModel.IContainer components;

		#region Properties

		internal bool Log
		{
			get
			{
				return chkLog.Checked;
			}
			set
			{
				chkLog.Checked = value;
			}
		}

		internal int RetryDelay
		{
			get
			{
				// This throws on non-numeric text. ValidateExportSettings checks the text before
				// OK is accepted.
				return Convert.ToInt32(txtRetryDelay.Text);
			}
			set
			{
				txtRetryDelay.Text = value.ToString();
			}
		}

		internal ConnectionSettings ConnectionSettings
		{
			get { return m_ConnectionSettings; }
			// The setter also copies the timeout into its box. The constructor assigns through it,
			// so a null argument throws there.
			private set 
			{
				m_ConnectionSettings = value;

				txtTimeOut.Text = value.Timeout.ToString();
			}
		}

		internal ExporterSettings.ImageFileType FileType
		{
			// Index 0 maps to PDF and any other index, including -1 for no selection, maps to
			// TIFF. This holds only while the sorted list keeps "PDF" ahead of "TIFF".
			get { return 0 != lstFileType.SelectedIndex ? ExporterSettings.ImageFileType.Tif : ExporterSettings.ImageFileType.Pdf; }
			set { lstFileType.SelectedIndex = (ExporterSettings.ImageFileType.Pdf == value) ? 0 : 1; }
		}

		internal int TifFormat
		{
			get
			{
				if( -1 != lstTifFormat.SelectedIndex )
					return ((GALRANIA.Common.Kofax.KfxImageFileFormat)lstTifFormat.SelectedItem).ImageFormat;

				return TifFoldinFormat.TifFoldinFormat_None;
			}
			set
			{
				// When no format is stored (-1), format 5 is tried first and then 0. A stored
				// format missing from the list leaves the selection unchanged.
				if( TifFoldinFormat.TifFoldinFormat_None != value )
				{
					SelectTifFormat(value);
				}
				else
				{
					if( !SelectTifFormat(5) )
						SelectTifFormat(0);
				}
			}
		}

		/// <summary>
		/// Selects the first item whose ImageFormat matches. Returns false and changes nothing when
		/// no item matches.
		/// </summary>
		private bool SelectTifFormat(int format)
		{
			foreach( GALRANIA.Common.Kofax.KfxImageFileFormat item in lstTifFormat.Items )
			{
				if( item.ImageFormat == format )
				{
					lstTifFormat.SelectedItem = item;

					return true;
				}
			}

			return false;
		}

		internal string Folder
		{
			get { return txtFolder.Text; }
			set { txtFolder.Text = value; }
		}

		internal string FileName
		{
			get { return EvaluateFileName.Instance.Normalize(txtFileName.Text); }

			set { txtFileName.Text = EvaluateFileName.Instance.Localize(value); }
		}

		internal string Description
		{
			set { this.lstDescription.Text = value; }
			get { return lstDescription.Text; }
		}


		internal string TemplateName
		{
			get { return lstTemplate.Text; }

			// The setter only stores a pending name. Connect applies it to the list after the
			// templates are loaded, and the getter reads the list instead.
			set { m_TemplateName = value; }
		}

		internal IndexFieldMapping[] FieldMapping
		{
			get { return lstMapping.Items.Cast< IndexFieldMapping >().ToArray(); }

			set 
			{ 
				lstMapping.Items.Clear();

				lstMapping.Items.AddRange( value );
			}
		}

		internal string DateFormat
		{
			get { return txtDateFormat.Text; }

			set { txtDateFormat.Text = value; }
		}

		#endregion

		#region Event Handlers

		private void SetupDialog_Load( object sender, EventArgs e )
		{
			// These subscriptions are undone in FormClosing. Both events recompute the caption and
			// m_Production.
			GALRANIA.Common.Activation.Activated += OnRefreshActivated;
			GALRANIA.Common.Activation.Deactivated += OnRefreshActivated;

			// If the first connection attempt fails, the saved tokens are cleared and the
			// connection is tried once more. A second failure is shown too, and the form closes below.
			try
			{
				Connect();
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message );

				m_ConnectionSettings.SaveTokens( "", "" );

				try
				{
					Connect();
				}
				catch( Exception retryEx )
				{
					MessageBox.Show( retryEx.Message );
				}
			}

			// When there is still no connection, the form is moved off screen and made invisible
			// before Close, so it never shows on screen.
			if( !m_ConnectionSettings.Connected )
			{
				Location = new Point( -5000, -5000 );

				Visible = false;

				Opacity = 0.0;

				Close();

				return;
			}

			Caption( string.Empty );

			MaximumSize = new Size( Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height );

			// The window can grow up to the primary screen size but never shrink below its
			// designed size.
			MinimumSize = new Size( Size.Width, Size.Height );

			// The licence check runs from the timer rather than from Load, so it happens after the
			// form has appeared. The handler stops the timer, so the check runs once.
			timerInit.Start();
		}

		private void timerInit_Tick( object sender, EventArgs e )
		{
			timerInit.Stop();

			InitExportConnectorSettings();
		}

		private void SetupDialog_FormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e )
		{
			GALRANIA.Common.Activation.Deactivated -= OnRefreshActivated;

			GALRANIA.Common.Activation.Activated -= OnRefreshActivated;

			Disconnect();
		}

		private void Connect()
		{
			m_Box.Open( string.Empty, m_ConnectionSettings, 0, true );

			if( m_ConnectionSettings.Connected )
			{
				btnOK.Enabled = true;

				lstTemplate.Items.Clear();

				lstTemplate.Items.AddRange( m_Box.GetTemplates() );

				// This restores the pending template name after the list is refilled.
				lstTemplate.Text = m_TemplateName;

				UpdateIndexFieldMapping();

				AcceptButton = btnOK;

				btnOK.Enabled = true;

				txtFileName.SelectionStart = txtFileName.Text.Length;

				txtFileName.SelectionLength = 0;
			}
			else
			{
				AcceptButton = btnCancel;

				btnOK.Enabled = false;
			}
		}

		private void btnConnect_Click( object sender, EventArgs e )
		{
			using( WaitCursor waitCursor = new WaitCursor( this ) )
			{
				try
				{
					// Disconnecting first disables OK and the file settings until the new login
					// succeeds.
					Disconnect();

					Cursor.Current = Cursors.WaitCursor;

					// Clearing the tokens forces a fresh login.
					m_ConnectionSettings.SaveTokens( "", "" );

					m_Box.Open( string.Empty, m_ConnectionSettings, 0, true );
				}
				catch( Exception ex )
				{
					// The wait cursor ends before the message box is shown. The code then falls
					// through to the connected check.
					waitCursor.Close();

					MessageBox.Show( ex.Message, this.Text );
				}

				if( m_Box.Connected )
				{
					lstTemplate.Items.Clear();

					lstTemplate.Items.AddRange( m_Box.GetTemplates() );

					lstTemplate.Text = m_TemplateName;

					UpdateIndexFieldMapping();

					AcceptButton = btnOK;

					this.grpFiles.Enabled = true;

					btnOK.Enabled = true;

					txtFileName.SelectionStart = txtFileName.Text.Length;

					txtFileName.SelectionLength = 0;
				}
				else
				{
					AcceptButton = btnCancel;

					grpFiles.Enabled = false;

					btnOK.Enabled = false;
				}
			}
		}

		private void lstFileType_SelectedIndexChanged(object sender, EventArgs e)
		{
			lstTifFormat.Enabled = ExporterSettings.ImageFileType.Tif == FileType;

			RefreshSampleFileName();
		}

		private void btnFolder_Click(object sender, EventArgs e)
		{
			BrowseFolderDialog dlg = new BrowseFolderDialog( m_Box );

			dlg.Folder = txtFolder.Text;

			if( DialogResult.OK == dlg.ShowDialog() )
			{
				txtFolder.Text = dlg.Folder;
			}
		}

		private void txtFileName_TextChanged(object sender, EventArgs e)
		{
			RefreshSampleFileName();
		}

		private void RefreshSampleFileName()
		{
			try
			{
				// The preview uses fixed sample values and the setup start time. The extension
				// follows the current file type.
				txtSampleFileName.Text = EvaluateFileName.Instance.Evaluate( 
					EvaluateFileName.Instance.Normalize( txtFileName.Text ), 
					"Batch001", 
					m_SetupStart,
					12345, 
					456, 
					DateTime.Now, 
					m_IndexFieldValues ) +
					( ExporterSettings.ImageFileType.Tif == FileType ? ".TIF" : ".PDF" );

				txtFileName.ForeColor = txtDateFormat.ForeColor;
			}
			catch( Exception )
			{
				txtSampleFileName.Text = string.Empty;

				// Red marks a pattern that cannot be evaluated. The success path restores the
				// normal colour by copying it from txtDateFormat.
				txtFileName.ForeColor = Color.Red;
			}
		}

		private void btnFileName_Click(object sender, EventArgs e)
		{
			System.Drawing.Point ptLocation = btnFileName.Location;

			ptLocation.Offset( 0, btnFileName.Height );

			// The button sits inside grpFiles, so the group's offset is added before converting
			// from form client coordinates to screen coordinates.
			ptLocation.Offset( grpFiles.Location );

			popupMenuFileName.Show( this.PointToScreen( ptLocation ) );
		}

		private void popupMenuFileName_ItemClick( object sender, EventArgs e )
		{
			EvaluateText.UpdateText(txtFileName, (ToolStripMenuItem) sender );
		}

		private void lstTemplate_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				m_TemplateName = lstTemplate.Text;

				UpdateIndexFieldMapping();
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, this.Text );
			}
		}

		private void btnLicense_Click(object sender, EventArgs e)
		{
			GALRANIA.Common.ActivationDialog dlg = new GALRANIA.Common.ActivationDialog();

			dlg.ShowDialog();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// DialogResult is reset first so that a validation exception leaves the dialog
				// open. Only a fully validated form is closed with OK.
				DialogResult = System.Windows.Forms.DialogResult.None;

				ValidateExportSettings();

				m_ConnectionSettings.Timeout = Convert.ToInt32( txtTimeOut.Text );

				DialogResult = System.Windows.Forms.DialogResult.OK;
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, this.Text );
			}
		}

		void ValidateExportSettings()
		{
			try
			{
				// Each box receives focus before it is parsed, so the box that failed still has
				// focus when "Invalid value." is shown. Non-numeric text or a value outside Int32
				// throws.
				txtTimeOut.Focus();

				Convert.ToInt32( txtTimeOut.Text );
				
				txtRetryDelay.Focus();

				Convert.ToInt32( txtRetryDelay.Text );
			}
			catch( Exception )
			{
				throw new Exception( "Invalid value." );
			}

			m_ConnectionSettings.Timeout = Convert.ToInt32( txtTimeOut.Text );

			Convert.ToInt32( txtRetryDelay.Text );

			if( string.IsNullOrEmpty( Folder ) )
			{
				txtFolder.Focus();

				throw new Exception( "Please Browse to select a destination folder." );
			}

			try
			{
				// This is the same evaluation as the preview. Only the exception matters here, and
				// the result is discarded.
				EvaluateFileName.Instance.Evaluate( 
					EvaluateFileName.Instance.Normalize( txtFileName.Text ), 
					"Batch001", 
					m_SetupStart, 
					12345, 
					456, 
					DateTime.Now, 
					m_IndexFieldValues );
			}
			catch( Exception )
			{
				txtFileName.Focus();

				throw new Exception( "Invalid File name." );
			}

			if( ExporterSettings.ImageFileType.Tif == FileType && TifFoldinFormat.TifFoldinFormat_None == TifFormat )
			{
				lstTifFormat.Focus();

				throw new Exception( "The tiff format is not defined." );
			}

			// Without a production licence, only TIFF with format 2 passes. The Expiring status
			// counts as production, while Expired and every other status do not.
			if( !m_Production )
			{
				if( ExporterSettings.ImageFileType.Tif != FileType )
				{
					lstFileType.Focus();

					throw new Exception( "The connector has not been activated.\r\n\r\nThe PDF image file type is not available." );
				}

				if( 2 != TifFormat )
				{
					lstTifFormat.Focus();

					throw new Exception( "The connector has not been activated.\r\n\r\nThe only TIFF image file type available is Multipage TIFF - Uncompressed." );
				}
			}
		}

		private void OnRefreshActivated( object sender, EventArgs e )
		{
			InitExportConnectorSettings();
		}

		private void InitExportConnectorSettings()
		{
			Cursor saveCursor = Cursor.Current;

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				string suffix;

				// The flag is reset before the switch, so a status other than Production or
				// Expiring leaves it false.
				m_Production = false;

				GALRANIA.Common.Activation activation = new GALRANIA.Common.Activation( ExporterSettings.Exporter );

				CbLicenseLevel level = GALRANIA.Common.Utilities.GetLicenseLevel( activation.LicenseLevel, m_Caller );

				switch( activation.GetStatus( level ) )
				{
					case Activation.Status.Production :

						suffix = "";

						m_Production = true;

						break;

					case Activation.Status.Expired :

						suffix = " - Trial mode (Expired)";

						break;

					case Activation.Status.Expiring :

						suffix = " - Trial mode (" + activation.ExpirationDate.ToShortDateString() + ")";

						m_Production = true;

						break;

					default :

						suffix = " - Demonstration mode";
            
						break;
				}

				Caption( suffix );
			}
			finally
			{
				Cursor.Current = saveCursor;
			}
		}

		private void Caption( string activated )
		{
			if( string.IsNullOrEmpty( m_CaptionFormat ) )
			{
				// The first call keeps the designer caption "{0} - {1} - Setup{2}" as the format,
				// because Text is overwritten afterwards. For example, a suffix of " -
				// Demonstration mode" fills {2}.
				m_CaptionFormat = this.Text;
			}

			this.Text = string.Format( m_CaptionFormat,
				ExporterSettings.Exporter.Label,
				Utilities.GetAssemblyVersion( this.GetType() ),
				activated );
		}

		private void lstMapping_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Modify and Delete are enabled only while an entry is selected.
			bool entrySelected = ( -1 != lstMapping.SelectedIndex );

			foreach( Button button in new Button[] { btnMappingModify, btnMappingDelete } )
			{
				button.Enabled = entrySelected;
			}
		}

		private void lstMapping_DoubleClick(object sender, EventArgs e)
		{
			btnMappingModify.PerformClick();
		}

		private void btnMappingAdd_Click(object sender, EventArgs e)
		{
			// Index -1 marks a new entry. The current mappings are passed so that the dialog can
			// see the existing entries.
			IndexFieldMappingDialog dlg = new IndexFieldMappingDialog( m_TemplateFields, m_DocumentIndexFields, FieldMapping, -1 );

			if( DialogResult.OK == dlg.ShowDialog() )
			{
				IndexFieldMapping mapping = dlg.IndexFieldMapping;

				lstMapping.Items.Add( mapping );

				lstMapping.SelectedItem = mapping;
			}
		}

		private void btnMappingModify_Click(object sender, EventArgs e)
		{
			if( null != lstMapping.SelectedItem )
			{
				IndexFieldMappingDialog dlg = new IndexFieldMappingDialog( m_TemplateFields, m_DocumentIndexFields, FieldMapping, lstMapping.SelectedIndex );

				if( DialogResult.OK == dlg.ShowDialog() )
				{
					// The entry is replaced at its position, which keeps the list order.
					lstMapping.Items[ lstMapping.SelectedIndex ] = dlg.IndexFieldMapping;
				}
			}
		}

		private void btnMappingDelete_Click(object sender, EventArgs e)
		{
			if( null != lstMapping.SelectedItem )
			{
				lstMapping.Items.Remove( lstMapping.SelectedItem );
			}
		}

		private void btnDateFormat_Click(object sender, EventArgs e)
		{
			Point ptLocation = this.btnDateFormat.Location;

			ptLocation.Offset( 0, btnDateFormat.Height );

			ptLocation.Offset( grpFiles.Location );

			popupMenuDateFormat.Show( this.PointToScreen( ptLocation ) );
		}

		private void popupMenuDateFormat_ItemClick( object sender, EventArgs e )
		{
			EvaluateText.UpdateText( txtDateFormat, (ToolStripMenuItem) sender );
		}

		protected override bool ProcessCmdKey( ref System.Windows.Forms.Message msg, Keys keyData )
		{
			if( Keys.F1 == keyData )
			{
				Help();

				// Returning true stops further processing of F1.
				return true;
			}

			return base.ProcessCmdKey( ref msg, keyData );
		}

		private void SetupDialog_HelpButtonClicked( object sender, CancelEventArgs e )
		{
			Help();
		}

		private void btnHelp_Click( object sender, EventArgs e )
		{
			Help();
		}

		private static void Help()
		{
			Process.Start( "http://vendor.example/box/box-help" );
		}

		#endregion

		#region Services

		private void UpdateIndexFieldMapping()
		{
			try
			{
				// Resetting the list first means that having no template, or failing to look one
				// up, leaves an empty list instead of the fields of the previous template.
				m_TemplateFields = new string[ 0 ];

				CB_Box.Box.Template template = null;

				// A selected item is preferred. Otherwise the template is matched by comparing the
				// combo text with each item's ToString.
				if( -1 != lstTemplate.SelectedIndex )
				{
					template = (Template) lstTemplate.SelectedItem;
				}
				else if( string.Empty != lstTemplate.Text )
				{
					foreach( CB_Box.Box.Template item in lstTemplate.Items )
					{
						if( lstTemplate.Text == item.ToString() )
						{
							template = item;

							break;
						}
					}
				}

				if( null != template )
				{
					List<string> indexFields = new List<string>();

					foreach( CB_Box.Box.IndexField field in m_Box.GetIndexFields( template ) )
					{
						indexFields.Add( field.Name );
					}

					m_TemplateFields = indexFields.ToArray();
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, this.Text );
			}
		}

		private void Disconnect()
		{
			m_Box.Close();

			// Cancel becomes the default button when Login is disabled.
			AcceptButton = btnConnect.Enabled ? btnConnect : btnCancel;

			grpFiles.Enabled = false;

			btnOK.Enabled = false;
		}

		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( null != components )	components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Designer

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupDialog));
			this.grpServer = new System.Windows.Forms.GroupBox();
			this.txtTimeOut = new System.Windows.Forms.TextBox();
			this.btnConnect = new System.Windows.Forms.Button();
			this.chkLog = new System.Windows.Forms.CheckBox();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.lblTimeOut = new System.Windows.Forms.Label();
			this.grpFiles = new System.Windows.Forms.GroupBox();
			this.btnDateFormat = new System.Windows.Forms.Button();
			this.lblDateFormat = new System.Windows.Forms.Label();
			this.txtDateFormat = new System.Windows.Forms.TextBox();
			this.lstTemplate = new System.Windows.Forms.ComboBox();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.lstDescription = new System.Windows.Forms.ComboBox();
			this.txtSampleFileName = new System.Windows.Forms.Label();
			this.btnFileName = new System.Windows.Forms.Button();
			this.btnFolder = new System.Windows.Forms.Button();
			this.lblFolder = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lstFileType = new System.Windows.Forms.ComboBox();
			this.lblFileType = new System.Windows.Forms.Label();
			this.btnMappingDelete = new System.Windows.Forms.Button();
			this.lstTifFormat = new System.Windows.Forms.ComboBox();
			this.btnMappingModify = new System.Windows.Forms.Button();
			this.btnMappingAdd = new System.Windows.Forms.Button();
			this.lstMapping = new System.Windows.Forms.ListBox();
			this.lblMapping = new System.Windows.Forms.Label();
			this.btnLicense = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.popupMenuFileName = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.popupMenuDateFormat = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.timerInit = new System.Windows.Forms.Timer(this.components);
			this.txtRetryDelay = new System.Windows.Forms.TextBox();
			this.lblRetryDelayUnit = new System.Windows.Forms.Label();
			this.lblRetryDelay = new System.Windows.Forms.Label();
			this.grpServer.SuspendLayout();
			this.grpFiles.SuspendLayout();
			this.SuspendLayout();
			this.grpServer.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.grpServer.Controls.Add(this.txtRetryDelay);
			this.grpServer.Controls.Add(this.lblRetryDelayUnit);
			this.grpServer.Controls.Add(this.lblRetryDelay);
			this.grpServer.Controls.Add(this.txtTimeOut);
			this.grpServer.Controls.Add(this.btnConnect);
			this.grpServer.Controls.Add(this.chkLog);
			this.grpServer.Controls.Add(this.lblSeconds);
			this.grpServer.Controls.Add(this.lblTimeOut);
			this.grpServer.Location = new System.Drawing.Point(12, 7);
			this.grpServer.Name = "grpServer";
			this.grpServer.Size = new System.Drawing.Size(590, 64);
			this.grpServer.TabIndex = 0;
			this.grpServer.TabStop = false;
			this.grpServer.Text = "Connection";
			this.txtTimeOut.Location = new System.Drawing.Point(123, 14);
			this.txtTimeOut.Name = "txtTimeOut";
			this.txtTimeOut.Size = new System.Drawing.Size(67, 20);
			this.txtTimeOut.TabIndex = 1;
			this.btnConnect.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnConnect.Location = new System.Drawing.Point(510, 36);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(75, 23);
			this.btnConnect.TabIndex = 7;
			this.btnConnect.Text = "Login...";
			this.btnConnect.UseVisualStyleBackColor = true;
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			this.chkLog.AutoSize = true;
			this.chkLog.Location = new System.Drawing.Point(360, 40);
			this.chkLog.Name = "chkLog";
			this.chkLog.Size = new System.Drawing.Size(118, 17);
			this.chkLog.TabIndex = 6;
			this.chkLog.Text = "&Log communication";
			this.chkLog.UseVisualStyleBackColor = true;
			this.lblSeconds.AutoSize = true;
			this.lblSeconds.Location = new System.Drawing.Point(196, 17);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(50, 13);
			this.lblSeconds.TabIndex = 2;
			this.lblSeconds.Text = "seconds:";
			this.lblTimeOut.AutoSize = true;
			this.lblTimeOut.Location = new System.Drawing.Point(6, 17);
			this.lblTimeOut.Name = "lblTimeOut";
			this.lblTimeOut.Size = new System.Drawing.Size(48, 13);
			this.lblTimeOut.TabIndex = 0;
			this.lblTimeOut.Text = "T&imeout:";
			this.grpFiles.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.grpFiles.Controls.Add(this.btnDateFormat);
			this.grpFiles.Controls.Add(this.lblDateFormat);
			this.grpFiles.Controls.Add(this.txtDateFormat);
			this.grpFiles.Controls.Add(this.lstTemplate);
			this.grpFiles.Controls.Add(this.lblTemplate);
			this.grpFiles.Controls.Add(this.lstDescription);
			this.grpFiles.Controls.Add(this.txtSampleFileName);
			this.grpFiles.Controls.Add(this.btnFileName);
			this.grpFiles.Controls.Add(this.btnFolder);
			this.grpFiles.Controls.Add(this.lblFolder);
			this.grpFiles.Controls.Add(this.txtFolder);
			this.grpFiles.Controls.Add(this.lblFileName);
			this.grpFiles.Controls.Add(this.txtFileName);
			this.grpFiles.Controls.Add(this.lblDescription);
			this.grpFiles.Controls.Add(this.lstFileType);
			this.grpFiles.Controls.Add(this.lblFileType);
			this.grpFiles.Controls.Add(this.btnMappingDelete);
			this.grpFiles.Controls.Add(this.lstTifFormat);
			this.grpFiles.Controls.Add(this.btnMappingModify);
			this.grpFiles.Controls.Add(this.btnMappingAdd);
			this.grpFiles.Controls.Add(this.lstMapping);
			this.grpFiles.Controls.Add(this.lblMapping);
			this.grpFiles.Location = new System.Drawing.Point(12, 77);
			this.grpFiles.Name = "grpFiles";
			this.grpFiles.Size = new System.Drawing.Size(590, 414);
			this.grpFiles.TabIndex = 1;
			this.grpFiles.TabStop = false;
			this.grpFiles.Text = "Files";
			this.btnDateFormat.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnDateFormat.Location = new System.Drawing.Point(510, 386);
			this.btnDateFormat.Name = "btnDateFormat";
			this.btnDateFormat.Size = new System.Drawing.Size(75, 23);
			this.btnDateFormat.TabIndex = 21;
			this.btnDateFormat.Text = "Setup...";
			this.btnDateFormat.UseVisualStyleBackColor = true;
			this.btnDateFormat.Click += new System.EventHandler(this.btnDateFormat_Click);
			this.lblDateFormat.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblDateFormat.AutoSize = true;
			this.lblDateFormat.Location = new System.Drawing.Point(6, 391);
			this.lblDateFormat.Name = "lblDateFormat";
			this.lblDateFormat.Size = new System.Drawing.Size(65, 13);
			this.lblDateFormat.TabIndex = 19;
			this.lblDateFormat.Text = "D&ate format:";
			this.txtDateFormat.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.txtDateFormat.Location = new System.Drawing.Point(123, 388);
			this.txtDateFormat.Name = "txtDateFormat";
			this.txtDateFormat.Size = new System.Drawing.Size(381, 20);
			this.txtDateFormat.TabIndex = 20;
			this.lstTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstTemplate.Location = new System.Drawing.Point(123, 134);
			this.lstTemplate.Name = "lstTemplate";
			this.lstTemplate.Size = new System.Drawing.Size(381, 21);
			this.lstTemplate.TabIndex = 13;
			this.lstTemplate.SelectedIndexChanged += new System.EventHandler(this.lstTemplate_SelectedIndexChanged);
			this.lblTemplate.AutoSize = true;
			this.lblTemplate.Location = new System.Drawing.Point(6, 137);
			this.lblTemplate.Name = "lblTemplate";
			this.lblTemplate.Size = new System.Drawing.Size(54, 13);
			this.lblTemplate.TabIndex = 12;
			this.lblTemplate.Text = "&Template:";
			this.lstDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstDescription.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstDescription.Location = new System.Drawing.Point(123, 110);
			this.lstDescription.Name = "lstDescription";
			this.lstDescription.Size = new System.Drawing.Size(381, 21);
			this.lstDescription.TabIndex = 11;
			this.txtSampleFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSampleFileName.Location = new System.Drawing.Point(123, 85);
			this.txtSampleFileName.Name = "txtSampleFileName";
			this.txtSampleFileName.Size = new System.Drawing.Size(462, 13);
			this.txtSampleFileName.TabIndex = 9;
			this.btnFileName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnFileName.Location = new System.Drawing.Point(510, 60);
			this.btnFileName.Name = "btnFileName";
			this.btnFileName.Size = new System.Drawing.Size(75, 23);
			this.btnFileName.TabIndex = 8;
			this.btnFileName.Text = "&Setup...";
			this.btnFileName.UseVisualStyleBackColor = true;
			this.btnFileName.Click += new System.EventHandler(this.btnFileName_Click);
			this.btnFolder.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnFolder.Location = new System.Drawing.Point(510, 36);
			this.btnFolder.Name = "btnFolder";
			this.btnFolder.Size = new System.Drawing.Size(75, 23);
			this.btnFolder.TabIndex = 5;
			this.btnFolder.Text = "&Browse...";
			this.btnFolder.UseVisualStyleBackColor = true;
			this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
			this.lblFolder.AutoSize = true;
			this.lblFolder.Location = new System.Drawing.Point(6, 41);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(39, 13);
			this.lblFolder.TabIndex = 3;
			this.lblFolder.Text = "F&older:";
			this.txtFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtFolder.Location = new System.Drawing.Point(123, 38);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.ReadOnly = true;
			this.txtFolder.Size = new System.Drawing.Size(381, 20);
			this.txtFolder.TabIndex = 4;
			this.lblFileName.AutoSize = true;
			this.lblFileName.Location = new System.Drawing.Point(6, 65);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(55, 13);
			this.lblFileName.TabIndex = 6;
			this.lblFileName.Text = "File &name:";
			this.txtFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtFileName.Location = new System.Drawing.Point(123, 62);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(381, 20);
			this.txtFileName.TabIndex = 7;
			this.txtFileName.TextChanged += new System.EventHandler(this.txtFileName_TextChanged);
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(6, 113);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(63, 13);
			this.lblDescription.TabIndex = 10;
			this.lblDescription.Text = "D&escription:";
			this.lstFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstFileType.FormattingEnabled = true;
			this.lstFileType.Items.AddRange(new object[] {
            "PDF",
            "TIFF"});
			this.lstFileType.Location = new System.Drawing.Point(123, 14);
			this.lstFileType.Name = "lstFileType";
			this.lstFileType.Size = new System.Drawing.Size(67, 21);
			this.lstFileType.Sorted = true;
			this.lstFileType.TabIndex = 1;
			this.lstFileType.SelectedIndexChanged += new System.EventHandler(this.lstFileType_SelectedIndexChanged);
			this.lblFileType.AutoSize = true;
			this.lblFileType.Location = new System.Drawing.Point(6, 17);
			this.lblFileType.Name = "lblFileType";
			this.lblFileType.Size = new System.Drawing.Size(49, 13);
			this.lblFileType.TabIndex = 0;
			this.lblFileType.Text = "&File type:";
			this.btnMappingDelete.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnMappingDelete.Enabled = false;
			this.btnMappingDelete.Location = new System.Drawing.Point(510, 204);
			this.btnMappingDelete.Name = "btnMappingDelete";
			this.btnMappingDelete.Size = new System.Drawing.Size(75, 23);
			this.btnMappingDelete.TabIndex = 18;
			this.btnMappingDelete.Text = "&Delete";
			this.btnMappingDelete.UseVisualStyleBackColor = true;
			this.btnMappingDelete.Click += new System.EventHandler(this.btnMappingDelete_Click);
			this.lstTifFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstTifFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstTifFormat.FormattingEnabled = true;
			this.lstTifFormat.Location = new System.Drawing.Point(196, 14);
			this.lstTifFormat.Name = "lstTifFormat";
			this.lstTifFormat.Size = new System.Drawing.Size(308, 21);
			this.lstTifFormat.Sorted = true;
			this.lstTifFormat.TabIndex = 2;
			this.btnMappingModify.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnMappingModify.Enabled = false;
			this.btnMappingModify.Location = new System.Drawing.Point(510, 180);
			this.btnMappingModify.Name = "btnMappingModify";
			this.btnMappingModify.Size = new System.Drawing.Size(75, 23);
			this.btnMappingModify.TabIndex = 17;
			this.btnMappingModify.Text = "&Modify...";
			this.btnMappingModify.UseVisualStyleBackColor = true;
			this.btnMappingModify.Click += new System.EventHandler(this.btnMappingModify_Click);
			this.btnMappingAdd.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnMappingAdd.Location = new System.Drawing.Point(510, 156);
			this.btnMappingAdd.Name = "btnMappingAdd";
			this.btnMappingAdd.Size = new System.Drawing.Size(75, 23);
			this.btnMappingAdd.TabIndex = 16;
			this.btnMappingAdd.Text = "&Add...";
			this.btnMappingAdd.UseVisualStyleBackColor = true;
			this.btnMappingAdd.Click += new System.EventHandler(this.btnMappingAdd_Click);
			this.lstMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstMapping.FormattingEnabled = true;
			this.lstMapping.IntegralHeight = false;
			this.lstMapping.Location = new System.Drawing.Point(123, 158);
			this.lstMapping.Name = "lstMapping";
			this.lstMapping.Size = new System.Drawing.Size(381, 226);
			this.lstMapping.TabIndex = 15;
			this.lstMapping.SelectedIndexChanged += new System.EventHandler(this.lstMapping_SelectedIndexChanged);
			this.lstMapping.DoubleClick += new System.EventHandler(this.lstMapping_DoubleClick);
			this.lblMapping.AutoSize = true;
			this.lblMapping.Location = new System.Drawing.Point(6, 161);
			this.lblMapping.Name = "lblMapping";
			this.lblMapping.Size = new System.Drawing.Size(55, 13);
			this.lblMapping.TabIndex = 14;
			this.lblMapping.Text = "&Metadata:";
			this.btnLicense.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnLicense.Location = new System.Drawing.Point(264, 503);
			this.btnLicense.Name = "btnLicense";
			this.btnLicense.Size = new System.Drawing.Size(90, 23);
			this.btnLicense.TabIndex = 2;
			this.btnLicense.Text = "License...";
			this.btnLicense.UseVisualStyleBackColor = true;
			this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.Location = new System.Drawing.Point(441, 503);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(522, 503);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnHelp.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnHelp.Location = new System.Drawing.Point(360, 503);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 23);
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			this.popupMenuFileName.Name = "popupMenuFileName";
			this.popupMenuFileName.Size = new System.Drawing.Size(61, 4);
			this.popupMenuDateFormat.Name = "popupMenuDateFormat";
			this.popupMenuDateFormat.Size = new System.Drawing.Size(61, 4);
			this.timerInit.Tick += new System.EventHandler(this.timerInit_Tick);
			this.txtRetryDelay.Location = new System.Drawing.Point(123, 38);
			this.txtRetryDelay.Name = "txtRetryDelay";
			this.txtRetryDelay.Size = new System.Drawing.Size(67, 20);
			this.txtRetryDelay.TabIndex = 4;
			this.lblRetryDelayUnit.AutoSize = true;
			this.lblRetryDelayUnit.Location = new System.Drawing.Point(196, 41);
			this.lblRetryDelayUnit.Name = "lblRetryDelayUnit";
			this.lblRetryDelayUnit.Size = new System.Drawing.Size(50, 13);
			this.lblRetryDelayUnit.TabIndex = 5;
			this.lblRetryDelayUnit.Text = "seconds:";
			this.lblRetryDelay.AutoSize = true;
			this.lblRetryDelay.Location = new System.Drawing.Point(6, 41);
			this.lblRetryDelay.Name = "lblRetryDelay";
			this.lblRetryDelay.Size = new System.Drawing.Size(63, 13);
			this.lblRetryDelay.TabIndex = 3;
			this.lblRetryDelay.Text = "Retry delay:";
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(614, 538);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.grpServer);
			this.Controls.Add(this.grpFiles);
			this.Controls.Add(this.btnLicense);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "{0} - {1} - Setup{2}";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SetupDialog_HelpButtonClicked);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SetupDialog_FormClosing);
			this.Load += new System.EventHandler(this.SetupDialog_Load);
			this.grpServer.ResumeLayout(false);
			this.grpServer.PerformLayout();
			this.grpFiles.ResumeLayout(false);
			this.grpFiles.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox grpServer;
		private System.Windows.Forms.GroupBox grpFiles;
		private System.Windows.Forms.Label lblFileType;
		private System.Windows.Forms.Button btnMappingDelete;
		private System.Windows.Forms.ComboBox lstTifFormat;
		private System.Windows.Forms.Button btnMappingModify;
		private System.Windows.Forms.Button btnMappingAdd;
		private System.Windows.Forms.ListBox lstMapping;
		private System.Windows.Forms.Label lblMapping;
		private System.Windows.Forms.Button btnLicense;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.CheckBox chkLog;
		private System.Windows.Forms.Label lblSeconds;
		private System.Windows.Forms.Label lblTimeOut;
		private System.Windows.Forms.ComboBox lstTemplate;
		private System.Windows.Forms.Label lblTemplate;
		private System.Windows.Forms.ComboBox lstDescription;
		private System.Windows.Forms.Label txtSampleFileName;
		private System.Windows.Forms.Button btnFileName;
		private System.Windows.Forms.Button btnFolder;
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.ComboBox lstFileType;
		private System.Windows.Forms.Button btnDateFormat;
		private System.Windows.Forms.Label lblDateFormat;
		private System.Windows.Forms.TextBox txtDateFormat;
		private System.Windows.Forms.ContextMenuStrip popupMenuFileName;
		private System.Windows.Forms.ContextMenuStrip popupMenuDateFormat;
		private System.Windows.Forms.Timer timerInit;
		private System.Windows.Forms.TextBox txtTimeOut;
		private System.Windows.Forms.TextBox txtRetryDelay;
		private System.Windows.Forms.Label lblRetryDelayUnit;
		private System.Windows.Forms.Label lblRetryDelay;
		#endregion
	}
}
