/*
 * A modal form that builds one IndexFieldMapping from two drop-down lists: the document's index
 * field names and the template's metadata fields. The caller passes all current mappings and the
 * entry being edited. OK checks the choice and, if it passes, sets IndexFieldMapping and closes
 * with DialogResult.OK. Cancel closes with DialogResult.Cancel and leaves IndexFieldMapping null.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using GALRANIA.Common.Kofax;

namespace TalneVel.Setup
{
	/// <summary>
	/// Maps one document index field to one metadata field of the selected template, as a new
	/// entry (index -1) or in place of the entry at the given index.
	/// </summary>
	internal class IndexFieldMappingDialog : System.Windows.Forms.Form
	{
		internal IndexFieldMappingDialog( string[] templateFields, KfxIndexField[] indexFields, IndexFieldMapping[] mappings, int index )
		{
			InitializeComponent();

			m_Mappings = mappings;

			m_Index = index;

			lstIndexField.Items.AddRange( indexFields.Select( field => field.Name ).ToArray() );

			lstMetadataField.Items.AddRange( templateFields );

			if( -1 != index )
			{
				// Setting Text on a DropDownList box selects the item with that text, so an
				// existing entry opens preselected.
				lstIndexField.Text = mappings[ index ].KofaxFieldName;

				lstMetadataField.Text = mappings[ index ].DestinationFieldName;
			}
		}

		private readonly IndexFieldMapping[] m_Mappings;

		private readonly int m_Index;

		internal IndexFieldMapping IndexFieldMapping { get; private set; }

		private void btnOK_Click( object sender, EventArgs e )
		{
			try
			{
				// Resetting to None first keeps the form open if CreateMapping throws, even though
				// OK is the accept button.
				DialogResult = DialogResult.None;

				IndexFieldMapping = CreateMapping();

				DialogResult = DialogResult.OK;
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, this.Text );
			}
		}

		/// <summary>
		/// Refuses an empty choice, and a metadata field that another entry maps already: two
		/// mappings with one destination would fail every export.
		/// </summary>
		private IndexFieldMapping CreateMapping()
		{
			if( -1 == lstIndexField.SelectedIndex || -1 == lstMetadataField.SelectedIndex )
				throw new Exception( "Please select an index field and a metadata field." );

			for( int i = 0; i < m_Mappings.Length; ++i )
			{
				// The edited entry is skipped so that it may keep its own destination.
				if( i != m_Index && m_Mappings[ i ].DestinationFieldName == lstMetadataField.Text )
					throw new Exception( "The metadata field " + lstMetadataField.Text + " is mapped already." );
			}

			// The index field's position in the list is stored with its name; for example,
			// Customer is at position 1 when the fields are Number, Customer, Date.
			return new IndexFieldMapping( lstIndexField.Text, lstIndexField.SelectedIndex, lstMetadataField.Text );
		}

		#region Designer

		private void InitializeComponent()
		{
			this.lblIndexField = new System.Windows.Forms.Label();
			this.lstIndexField = new System.Windows.Forms.ComboBox();
			this.lblMetadataField = new System.Windows.Forms.Label();
			this.lstMetadataField = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblIndexField.AutoSize = true;
			this.lblIndexField.Location = new System.Drawing.Point(12, 15);
			this.lblIndexField.Text = "&Index field:";
			this.lstIndexField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstIndexField.Location = new System.Drawing.Point(110, 12);
			this.lstIndexField.Size = new System.Drawing.Size(250, 21);
			this.lstIndexField.TabIndex = 1;
			this.lblMetadataField.AutoSize = true;
			this.lblMetadataField.Location = new System.Drawing.Point(12, 42);
			this.lblMetadataField.Text = "&Metadata field:";
			this.lstMetadataField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstMetadataField.Location = new System.Drawing.Point(110, 39);
			this.lstMetadataField.Size = new System.Drawing.Size(250, 21);
			this.lstMetadataField.TabIndex = 3;
			this.btnOK.Location = new System.Drawing.Point(204, 72);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(285, 72);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(372, 107);
			this.Controls.AddRange( new System.Windows.Forms.Control[] { this.lblIndexField, this.lstIndexField, this.lblMetadataField, this.lstMetadataField, this.btnOK, this.btnCancel } );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Metadata Mapping";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lblIndexField;
		private System.Windows.Forms.ComboBox lstIndexField;
		private System.Windows.Forms.Label lblMetadataField;
		private System.Windows.Forms.ComboBox lstMetadataField;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		#endregion
	}
}
