using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Resources;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Controls.Ribbon;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace NorvoZo.WPF
{
	/// <summary>
	/// Represents a MiniToolbar for the ObteZo WPF control
	/// </summary>
    [DesignTimeVisible(false)]
    public class MiniToolbar : Popup, System.Windows.Markup.IComponentConnector
    {
        #region fields
        /// <summary>
        /// m_grGrid
        /// </summary>
        protected System.Windows.Controls.Grid m_grGrid;
        /// <summary>
        /// m_bCloseRequested
        /// </summary>
        private bool m_bCloseRequested = false;
        /// <summary>
        /// m_bComboBoxIsOpen
        /// </summary>
        protected bool m_bComboBoxIsOpen = false;
        /// <summary>
        /// _contentLoaded
        /// </summary>
        private bool _contentLoaded = false;
        /// <summary>
        /// Screen DPI
        /// </summary>
        private System.Windows.Point screenDpi = new System.Windows.Point(96, 96);
        /// <summary>
        /// dependency property for the RibbonGallery SelectedItem property
        /// </summary>
        protected System.ComponentModel.DependencyPropertyDescriptor m_dpdSelectedItemProperty = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RibbonGallery.SelectedItemProperty, typeof(RibbonGallery));

        /// <summary>
        /// horizontal close distance
        /// </summary>
        private double horizontalCloseDistance = Double.NaN;
        /// <summary>
        /// vertical close distance
        /// </summary>
        private double verticalCloseDistance = Double.NaN;
        #endregion fields

        #region constructor

        /// <summary>
        /// MiniToolbar ctor
        /// </summary>
        public MiniToolbar()
        {                        
            this.InitializeComponent();

            System.Windows.Controls.Border border = this.Child as System.Windows.Controls.Border;
            this.m_grGrid = border.Child as System.Windows.Controls.Grid;
        }
		#endregion constructor

		#region properties

		/// <summary>
		/// Gets and sets the screen DPI
		/// </summary>
		internal System.Windows.Point ScreenDpi
		{
			get
			{
				return this.screenDpi;
			}
			set
			{
				this.screenDpi = value;
				this.OnDpiXChanged(this.screenDpi.X);
			}
		}
		/// <summary>
        /// Returns the container
        /// </summary>
        public Grid Container
        {
            get
            {
                return this.m_grGrid;
            }
        }        

        /// <summary>
        /// Gets and sets the horizontal distance to close the toolbar
        /// </summary>
        public double HorizontalCloseDistance
        {
            get
            {
                return (this.horizontalCloseDistance);
            }

            set
            {
                (this.horizontalCloseDistance) = value;
            }
        }
        /// <summary>
        /// Gets and sets the vertical distance to close the toolbar
        /// </summary>
        public double VerticalCloseDistance
        {
            get
            {
                return (this.verticalCloseDistance);
            }

            set
            {
                (this.verticalCloseDistance) = value;
            }
        }
        
        #endregion properties

        #region events

        /// <summary>
        /// called when the horizontal screen DPI is set
        /// </summary>
        /// <param name="e"></param>
        internal virtual void OnDpiXChanged(double e)
        {
        }

		/// <summary>
		/// Occurs when a key is pressed while the popup has focus.
		/// </summary>
		/// <param name="e">The event data.</param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.IsOpen = false;
            }
            base.OnKeyDown(e);
        }
        #endregion events
        #region methods
        /// <summary>
        /// Creates a RibbonMenuButton for the given parameters
        /// </summary>
        /// <param name="name"></param>
        /// <param name="automaticSuffix"></param>
        /// <param name="isLargeButton"></param>
        /// <param name="column"></param>
        /// <param name="obteZo"></param>
        /// <param name="resourceManager"></param>
        /// <param name="hasAutomaticImage"></param>
        /// <returns></returns>
        protected RibbonMenuButton CreateColorMenuButton(
            string name, 
            string automaticSuffix,
            bool isLargeButton,
            int? column,
            ObteZo obteZo,
            ResourceManager resourceManager, 
            bool hasAutomaticImage = false)
        {
            RibbonMenuButton ribbonMenuButton = new RibbonMenuButton();            
            ribbonMenuButton.Name = name;

            this.m_grGrid.RegisterName(name, ribbonMenuButton);

            if (isLargeButton)
            {                
                ribbonMenuButton.Label = resourceManager.GetString(ribbonMenuButton.Name.Replace("TXITEM", "LABEL"));                
            }            

            if (column != null)
                Grid.SetColumn(ribbonMenuButton, (int)column);

            // automatic button
            RibbonMenuItem ribbonMenuItemAutomatic = new RibbonMenuItem();
            ribbonMenuItemAutomatic.Name = name + "_" + automaticSuffix;  
            this.m_grGrid.RegisterName(ribbonMenuItemAutomatic.Name, ribbonMenuItemAutomatic);
            ribbonMenuItemAutomatic.Header = resourceManager.GetString(ribbonMenuItemAutomatic.Name.Replace("TXITEM", "HEADER"));
            ribbonMenuItemAutomatic.IsCheckable = true;
            ribbonMenuButton.Items.Add(ribbonMenuItemAutomatic);

            // color gallery
            RibbonGallery ribbonGallery = new RibbonGallery();
            ribbonGallery.Name = name + "_Gallery";
            this.m_grGrid.RegisterName(ribbonGallery.Name, ribbonGallery);

            RibbonGalleryCategory ribbonGalleryCategory = new RibbonGalleryCategory();
            ribbonGalleryCategory.MinWidth = 155;
            ribbonGalleryCategory.MinColumnCount = 8;
            ribbonGalleryCategory.MaxColumnCount = 8;
            ribbonGalleryCategory.ItemTemplate = (DataTemplate)Resources["colorRectTemplate"];
            ribbonGalleryCategory.ItemsSource = ((IEnumerable<System.Windows.Media.Color>)Resources["colorPickerColors"]);

            ribbonGallery.Items.Add(ribbonGalleryCategory);
            ribbonMenuButton.Items.Add(ribbonGallery);

            // More colors
            RibbonMenuItem ribbonMenuItemMoreColors = new RibbonMenuItem();
            ribbonMenuItemMoreColors.Name = name + "_MoreColors";
            this.m_grGrid.RegisterName(ribbonMenuItemMoreColors.Name, ribbonMenuItemMoreColors);
            ribbonMenuItemMoreColors.Header = resourceManager.GetString(ribbonMenuItemMoreColors.Name.Replace("TXITEM", "HEADER"));

            ribbonMenuItemMoreColors.Click += new RoutedEventHandler(MoreColors_Click);
            ribbonMenuButton.Items.Add(ribbonMenuItemMoreColors);

            // databinding
                  
            if (name == "TXITEM_TextBackColor" || name == "TXITEM_TextColor")
            {
                string propertyName = name.Substring(name.LastIndexOf("_") + 1);
                var checkBinding = new Binding()
                {
                    Path = new PropertyPath("InputFormat." + propertyName),
                    Source = obteZo,
                    Mode = BindingMode.TwoWay,
                };
                checkBinding.Converter = new BooleanConverter();

                checkBinding.ConverterParameter = name == "TXITEM_TextBackColor"
                    ? System.Drawing.Color.Transparent.Name : System.Drawing.SystemColors.WindowText.Name;

                ribbonMenuItemAutomatic.SetBinding(MenuItem.IsCheckedProperty, checkBinding);

                var colorBinding = new Binding()
                {
                    Path = new PropertyPath("InputFormat." + propertyName),
                    Source = obteZo,
                    Mode = BindingMode.TwoWay,
                };
                colorBinding.Converter = new ColorConverter();

                ribbonGallery.SetBinding(RibbonGallery.SelectedItemProperty, colorBinding);

                switch (name)
                {
                    case "TXITEM_TextBackColor":
                        obteZo.InputFormat.TextBackColorChanged += new EventHandler(this.InputFormat_TextBackColorChanged);
                        this.InputFormat_TextBackColorChanged(null, EventArgs.Empty);
                        break;
                    case "TXITEM_TextColor":
                        obteZo.InputFormat.TextColorChanged += new EventHandler(InputFormat_TextColorChanged);
                        this.InputFormat_TextColorChanged(null, EventArgs.Empty);
                        break;
                }
            }
            else ribbonMenuItemAutomatic.Click += new RoutedEventHandler(Automatic_Click);
            
            return ribbonMenuButton;
        }
        /// <summary>
        /// Called when text background color is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void InputFormat_TextBackColorChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called when text color is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void InputFormat_TextColorChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called when more colors item is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void MoreColors_Click(object sender, RoutedEventArgs e)
        {          
        }
        
        /// <summary>
        /// Creates a ribbon group seperator with the given column position
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        protected RibbonSeparator CreateRibbonGroupSeperator(int column)
        {
            RibbonSeparator ribbonGroupSeperator = new RibbonSeparator()
            {                
                LayoutTransform = new RotateTransform(90),
                Margin = new Thickness(2),
                BorderThickness = new Thickness(5)
            };

            Grid.SetRow(ribbonGroupSeperator, 0);
            Grid.SetRowSpan(ribbonGroupSeperator, 3);
            Grid.SetColumn(ribbonGroupSeperator, column);

            return ribbonGroupSeperator;
        }
        /// <summary>
        /// Called when Automatic is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void Automatic_Click(object sender, RoutedEventArgs e)
        { 
        }
		/// <summary>
		/// Closes the toolbar when the mouse moves beyond the close distances.
		/// </summary>
		/// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool xInGrid = true, yInGrid = true, isInBorder = true;            
            
            System.Windows.Point posInGrid = e.GetPosition(this.m_grGrid);            
            
            if (!Double.IsNaN(this.horizontalCloseDistance))
            {
                if (posInGrid.X < -this.horizontalCloseDistance ||
                    posInGrid.X > this.m_grGrid.ActualWidth + this.horizontalCloseDistance)
                {
                    xInGrid = false;
                    m_bCloseRequested = true;
                    isInBorder = false;
                }
            }

            if (!Double.IsNaN(this.verticalCloseDistance))
            {                
                if (posInGrid.Y < -this.verticalCloseDistance ||
                    posInGrid.Y > this.m_grGrid.ActualHeight + this.verticalCloseDistance)
                {
                    xInGrid = false;
                    m_bCloseRequested = true;
                    yInGrid = false;
                }
            }           

            if (m_bCloseRequested && yInGrid && isInBorder)
            {
                this.m_bComboBoxIsOpen = false;
                m_bCloseRequested = false;
            }
            if (!xInGrid && !m_bComboBoxIsOpen)
            {
                this.IsOpen = false;
            }

            base.OnMouseMove(e);
        }        
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NorvoZo.WPF;component/wpf.minitoolbar.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);                                   
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
        #endregion methods
    }

    #region helper classes
    /// <summary>
    /// ListGalleryItem
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ListGalleryItem : RibbonGalleryItem
    {
        private ListGalleryItemBorder m_border;
        private bool m_isImageItem;
        internal ListGalleryItem(string name, bool isImageItem)
        {
            this.Name = name;
            this.IsImageItem = isImageItem;
            this.Border = new ListGalleryItemBorder(isImageItem, name);
            this.AddChild(m_border);
        }
        internal ListGalleryItemBorder Border
        {
            get { return m_border; }
            set { m_border = value; }
        }
        internal ListGalleryItemBorder ImageBorder { get { return m_border; } }
        internal bool IsFormat { get { return m_isImageItem; } }
        internal bool IsImageItem
        {
            get { return m_isImageItem; }
            set { m_isImageItem = value; }
        }
    }
    /// <summary>
    /// ListGalleryItemBorder
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ListGalleryItemBorder : System.Windows.Controls.Border
    {
        internal ListGalleryItemBorder(bool isImageItem, string itemID)
        {
            int hCode;

            this.BorderThickness = new Thickness(1);
            this.BorderBrush = new SolidColorBrush(Colors.LightGray);
            TextBlock txtBlk = new TextBlock();
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            string output;

            if (isImageItem)
            {
                img.Height = 76;
                img.Width = 76 ;
                base.Child = img;
            }
            else
            {
                var codeStr = itemID.Split(new char[] { '_' })[2];
                hCode = System.Convert.ToInt32(codeStr, 16);
                char character = System.Convert.ToChar(hCode);
                output = new string(character, 1);

                txtBlk.TextAlignment = TextAlignment.Center;
                txtBlk.FontSize = 24;
                txtBlk.FontFamily = new FontFamily("Symbol");
                txtBlk.Background = new SolidColorBrush(Colors.White);
                txtBlk.Width = 40;
                txtBlk.Height = 40;
                txtBlk.Text = output;

                base.Child = txtBlk;
            }            
        }
    }
    #endregion helper classes
}
