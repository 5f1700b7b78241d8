using System.Windows.Forms;

namespace DorveLio
{
    partial class RemoteDeployment
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteDeployment));
            this.buttonDeploy = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.dataGridViewSystems = new System.Windows.Forms.DataGridView();
            this.domainSystemDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxHostnameSearch = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.domainSystemDataBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDeploy
            // 
            this.buttonDeploy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDeploy.Location = new System.Drawing.Point(823, 459);
            this.buttonDeploy.Name = "buttonDeploy";
            this.buttonDeploy.Size = new System.Drawing.Size(75, 23);
            this.buttonDeploy.TabIndex = 9;
            this.buttonDeploy.Text = "Deploy";
            this.buttonDeploy.UseVisualStyleBackColor = true;
            this.buttonDeploy.Click += new System.EventHandler(this.buttonDeploy_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(6, 459);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 8;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(286, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "List of computers on domain, select for multiple deployment:";
            // 
            // dataGridViewSystems
            // 
            this.dataGridViewSystems.AllowUserToAddRows = false;
            this.dataGridViewSystems.AllowUserToDeleteRows = false;
            this.dataGridViewSystems.AllowUserToResizeRows = false;
            this.dataGridViewSystems.AutoGenerateColumns = false;
            this.dataGridViewSystems.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewSystems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSystems.DataSource = this.domainSystemDataBindingSource;
            this.dataGridViewSystems.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewSystems.Location = new System.Drawing.Point(6, 32);
            this.dataGridViewSystems.Name = "dataGridViewSystems";
            this.dataGridViewSystems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSystems.Size = new System.Drawing.Size(892, 421);
            this.dataGridViewSystems.TabIndex = 5;
            this.dataGridViewSystems.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSystems_CellContentClick);
            this.dataGridViewSystems.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewSystems_RowHeaderMouseClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(542, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Search by hostname:";
            // 
            // textBoxHostnameSearch
            // 
            this.textBoxHostnameSearch.Location = new System.Drawing.Point(655, 6);
            this.textBoxHostnameSearch.Name = "textBoxHostnameSearch";
            this.textBoxHostnameSearch.Size = new System.Drawing.Size(243, 20);
            this.textBoxHostnameSearch.TabIndex = 11;
            this.textBoxHostnameSearch.TextChanged += new System.EventHandler(this.textBoxHostnameSearch_TextChanged);
            // 
            // RemoteDeployment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(910, 494);
            this.Controls.Add(this.textBoxHostnameSearch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonDeploy);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dataGridViewSystems);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RemoteDeployment";
            this.Text = "Remote Click Deployment";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.domainSystemDataBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Button buttonDeploy;
        private Button buttonClose;
        private Label label2;
        private DataGridView dataGridViewSystems;
        private BindingSource domainSystemDataBindingSource;
        private Label label1;
        private TextBox textBoxHostnameSearch;
    }
}
