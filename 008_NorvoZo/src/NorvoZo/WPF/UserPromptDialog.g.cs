namespace NorvoZo.WPF
{
    public partial class UserPromptDialog : System.Windows.Window
    {
        System.Resources.ResourceManager resMan = new System.Resources.ResourceManager(typeof(ObteZoCore));

        public UserPromptDialog(string caption, string label, string value)
        {
            this.InitializeComponent();
            this.LoadAccelerators();
            this.Title = caption == null ? this.GetType().Name : caption;
            this.CaptionLabel.Content = label == null ? "" : label;
            this.ValueInput.Text = value == null ? "" : value;
        }

        private void LoadAccelerators()
        {
            this.OkButton.Content = ContentPanel.GetAcceleratorResourceString("ID_FIELDNAVIGATOR_OK");
            this.CancelButton.Content = ContentPanel.GetAcceleratorResourceString("ID_FIELDNAVIGATOR_CANCEL");
        }

        public bool IsPassword
        {
            get 
            {
                return this.PasswordInput.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    this.PasswordInput.Visibility = System.Windows.Visibility.Visible;
                    this.PasswordInput.Password = this.ValueInput.Text;
                    this.ValueInput.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.ValueInput.Visibility = System.Windows.Visibility.Visible;
                    if (this.IsPassword)
                    {
                        this.ValueInput.Text = this.PasswordInput.Password;
                    }
                    this.PasswordInput.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public string Value
        {
            get
            {
                return this.IsPassword ? this.PasswordInput.Password : this.ValueInput.Text;
            }
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
