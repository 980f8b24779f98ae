#pragma warning disable 1591

namespace App.Ribbon
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;
	using NorvoZo.Web.Server;
	using NorvoZo.Web.Server.Process;
	using NorvoZo.Web.Server.Process.Ribbon;

	/// <summary>
	/// Carries a chart template type, which can only be set through the constructor because the
	/// setter is private.
	/// </summary>
	internal class ChartTemplateEventArgs : EventArgs	{

		private ChartTemplateType _templateID;
		
		public ChartTemplateEventArgs(ChartTemplateType templateID) {

			this.TemplateType = templateID;
		}

		public ChartTemplateType TemplateType {
			get {
				return this._templateID;
			}
			private set {
				
				this._templateID = value;
			}
		}

	}

	/// <summary>
	/// Immutable pair of style name and structure level, created by OnStructureLevelChanged from
	/// the entry's StyleName and its new level.
	/// </summary>
	internal class StructureLevelEventArgs : EventArgs {
		private readonly string _ParagraphStructureLevelEntryName;
		
		private readonly int _structureLevel;

		public StructureLevelEventArgs(string paragraphStructureLevelEntryName, int structureLevel) {

			_ParagraphStructureLevelEntryName = paragraphStructureLevelEntryName;
			
			_structureLevel = structureLevel;

		}

		public string Name {
			get {

				return _ParagraphStructureLevelEntryName;
			}
		}

		public int Level {
			get {

				return _structureLevel;
			}
		}
	}

	/// <summary>
	/// Ribbon entry that holds a structure level for one shared paragraph style.
	/// </summary>
	internal class ParagraphStructureLevelEntry2 : RibbonControl {

		private int _level;

		private EventHandler<StructureLevelEventArgs> _structureLevelChanged;

		private readonly string _sharedStyleName;

		public ParagraphStructureLevelEntry2(string sharedStyleName, int level, CommandSender sender, RibbonTab container) : base(string.Empty, sender, container) {

			_sharedStyleName = sharedStyleName;

			_level = level;

			// The base receives an empty name, which is replaced here by "parStructLvl_" followed
			// by eight characters from the container's GetRandomString.
			this.Name = ("parStructLvl_" + this.m_container.GetRandomString(8));
		}

		/// <summary>
		/// Add and remove use a compare-exchange loop. The loop reads the current delegate and
		/// builds the combined or reduced one, then swaps it in only if the field still holds what
		/// was read. Otherwise it retries, so concurrent subscriptions do not overwrite each other.
		/// </summary>
		public event EventHandler<StructureLevelEventArgs> StructureLevelChanged {

			add
			{
				EventHandler<StructureLevelEventArgs> priorHandler = this._structureLevelChanged;
				
				EventHandler<StructureLevelEventArgs> currentHandler;
				
				do
				{
					currentHandler = priorHandler;
					
					EventHandler<StructureLevelEventArgs> newHandler = ((EventHandler<StructureLevelEventArgs>)(System.Delegate.Combine(currentHandler, value)));
					
					priorHandler = System.Threading.Interlocked.CompareExchange<EventHandler<StructureLevelEventArgs>>(ref this._structureLevelChanged, newHandler, currentHandler);
					
				} while ((priorHandler != currentHandler));
			}

			remove
			{
				EventHandler<StructureLevelEventArgs> priorHandler = this._structureLevelChanged;
				
				EventHandler<StructureLevelEventArgs> currentHandler;
				
				do
				{
					currentHandler = priorHandler;
					
					EventHandler<StructureLevelEventArgs> newHandler = ((EventHandler<StructureLevelEventArgs>)(System.Delegate.Remove(currentHandler, value)));
					priorHandler = System.Threading.Interlocked.CompareExchange<EventHandler<StructureLevelEventArgs>>(ref this._structureLevelChanged, newHandler, currentHandler);
				} while ((priorHandler != currentHandler));
			}
		}

		public string StyleName {

			get {
				return this._sharedStyleName;
			}
		}

		/// <summary>
		/// Assigning an unchanged value does nothing. A real change raises StructureLevelChanged
		/// before the Level state message goes to the client, so handlers see the new level first.
		/// </summary>
		public int Level {

			get {
				return this._level;
			}
			set {

				Boolean valueChanged = (this._level != value);

				this._level = value;

				if (valueChanged) {

					this.OnStructureLevelChanged();

					this.SendState(ParagraphStructureLevelEntryStateType.Level, new ValueWrapper<int>(this._level));
				}
			}

		}
		/// <summary>
		/// Wraps the value in a ComboBoxStateMessage with this entry's name, the container name
		/// (null when there is no container) and the state kind.
		/// </summary>
		private void SendState(ParagraphStructureLevelEntryStateType paragraphStructureLevelEntryState, object value) {

			ComboBoxStateMessage<string, string, ParagraphStructureLevelEntryStateType, object> stateChangedArgs = new ComboBoxStateMessage<string, string, ParagraphStructureLevelEntryStateType, object>(this.Name
				,this.m_container?.Name
				,paragraphStructureLevelEntryState 
				,value);

			this.m_commandSender.SendCommand(ServerCommand.ParagraphStructureLevelEntryState
				,stateChangedArgs);

		}

		protected override void PrepareForSerializationInternal(object expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			((dynamic)expando).styleName = this.StyleName;
			((dynamic)expando).level = this._level;
		}

		/// <summary>
		/// Unlike the Level setter, this raises the event on a change but sends no state message to
		/// the client.
		/// </summary>
		public void SetLevel(int value) {

			Boolean valueChanged = (this._level != value);

			this._level = value;

			if (valueChanged) {

				this.OnStructureLevelChanged();
			}
		}

		protected virtual void OnStructureLevelChanged() {

			// Copying the field to a local keeps a concurrent unsubscribe from nulling the
			// delegate between the null check and the call.
			EventHandler<StructureLevelEventArgs> handler = this._structureLevelChanged;
			
			StructureLevelEventArgs e = new StructureLevelEventArgs(this.StyleName, this._level);
			
			handler?.Invoke(this, e);
		}

		public override RibbonControlType ControlType {

			get {
				return RibbonControlType.ParagraphStructureLevelEntry;
			}
		}
	}

	/// <summary>
	/// AllowClose returns the visible flag given to the constructor, which defaults to true. Cancel
	/// is inherited from CancelEventArgs.
	/// </summary>
	internal class SideBarCancelEventArgs : CancelEventArgs {

		private readonly SideBarType _sideBar;

		private readonly Boolean _visible;

		public SideBarCancelEventArgs(SideBarType sideBar, Boolean visible = true) {

			this._sideBar = sideBar;

			this._visible = visible;				
		}

		public SideBarType SideBar {

			get {
				return _sideBar;
			}
		}

		public Boolean AllowClose {

			get {
				return _visible;
			}
		}
	}

	/// <summary>
	/// Item of a RibbonStringListBox2 that reports its changes tagged with the list box name and
	/// its own uid.
	/// </summary>
	internal class StringListItem2 : RibbonControl {

		private Boolean _isChecked;

		private String _text;

		private readonly RibbonStringListBox2 _stringListBox;

		private Boolean _isCheckable;

		private readonly String _uid;

		public StringListItem2(string text, CommandSender sender, RibbonStringListBox2 container, RibbonTab ribbonTab, Boolean isCheckable = false) : base("", sender, ribbonTab) {
			this._stringListBox = container;

			this._text = text;

			this._isCheckable = isCheckable;
			
			// Random.Next excludes its upper bound, so the uid is an eight-digit string from
			// 10000000 to 99999998.
			this._uid = ribbonTab.Random.Next(10000000, 99999999).ToString();
		}

		/// <summary>
		/// Runs the other constructor with empty text first, then overwrites the fields from the
		/// dictionary.
		/// </summary>
		public StringListItem2(Dictionary<string,object> properties, CommandSender sender, RibbonStringListBox2 container, RibbonTab ribbonTab, Boolean isCheckable = false) : this("",sender,container, ribbonTab, isCheckable) {

			this.EvaluateJSProperties(properties);
		}

		public override RibbonControlType ControlType {

			get {
				return RibbonControlType.StringListItem;
			}
		}

		public Boolean IsCheckable {

			get {
				return this._isCheckable;
			}
			private set {
				this._isCheckable = value;
			}
		}

		/// <summary>
		/// Both accessors throw for uncheckable items. The setter notifies the client only on an
		/// actual change.
		/// </summary>
		public Boolean IsChecked {

			get {
				if (!IsCheckable) {
					throw new Exception("Property \"IsChecked\" is not defined for uncheckable list box items.");
				}
				return this._isChecked;
			}

			set {

				if (!IsCheckable){
					throw new ArgumentException("Can not set \"IsChecked\" property for uncheckable list box items.");
				}

				if (this._isChecked != value) {
					this._isChecked = value;

					this.UpdateItemState(ListItemStateType.IsChecked, value);
				}
			}
		}

		public String Text {
			get {
				return this._text;
			}
			// Null is stored as an empty string. The message is sent before _text is updated, so
			// it carries the old text and the raw value. For example, changing "A" to null sends
			// text "A" with value null, then stores "".
			set {
				String prevText = this._text;
				String newText = value ?? "";

				if (prevText != newText) {
					this.UpdateItemState(ListItemStateType.Text, value);
					this._text = newText;
				}
			}
		}

		public string Uid {
			get {
				return this._uid;
			}
		}

		/// <summary>
		/// Reads isCheckable from the dictionary only if the constructor did not already make the
		/// item checkable. "isChecked" requires a checkable item, and "text" must be present.
		/// Fields are written directly, so no messages are sent.
		/// </summary>
		private void EvaluateJSProperties(Dictionary<string,object> properties) {

			if (!this.IsCheckable) {
				this.IsCheckable = properties.GetValue<Boolean>("isCheckable");
			}
			
			if (properties.ContainsKey("isChecked")){
				if (!this.IsCheckable) {
					throw new ArgumentException("Uncheckable list box items must not specify property \"isChecked\".");
				}
				this._isChecked = (Boolean)properties["isChecked"];
			}
			this._text = (String)properties["text"];
		}

		/// <summary>
		/// Writes false for uncheckable items because the IsChecked getter would throw for them.
		/// </summary>
		protected override void PrepareForSerializationInternal(object expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			((dynamic)expando).isCheckable = this.IsCheckable;
			((dynamic)expando).isChecked = (this.IsCheckable ? this.IsChecked : false);
			((dynamic)expando).text = this.Text;
			((dynamic)expando).uid = this.Uid;
		}

		public void SetEditable() {
			this.UpdateItemState(ListItemStateType.Editable, true);
		}

		/// <summary>
		/// Does nothing without a sender. Otherwise it sends the list box name, state kind, tab
		/// name, current text, value and uid.
		/// </summary>
		private void UpdateItemState(ListItemStateType itemState, Object value) {

			if (this.m_commandSender == null) {
				return;
			}

			var eventData = new ListItemStateArgs<string, ListItemStateType, string, string, object, string>(this._stringListBox.Name, itemState, this.m_container.Name, this._text, value, this._uid);
			this.m_commandSender.SendCommand(ServerCommand.ListItemState, eventData);
		}
	}

	internal class DialogLauncher2 : RibbonControl {

		/// <summary>
		/// Shared by all launchers and set once in the static constructor.
		/// </summary>
		public static string ImageDataUrl;

		private DialogCategory _dialogCategory;

		private int _dialogID;

		private Nullable<Int32> _dialogTabIndex;

		/// <summary>
		/// Builds the data URL by appending the base64 encoding of the UTF-8 bytes of the SVG text
		/// to the data URL prefix.
		/// </summary>
		static DialogLauncher2() {
			var sb = new StringBuilder();

			sb.Append("data:image/svg+xml;base64,");

			var base64 = NorvoZo.ImageProvider.GetSVG("Launcher", NorvoZo.ImageProvider.ImageKind.Size16);

			sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(base64)));

			ImageDataUrl = sb.ToString();
		}

		public DialogLauncher2(string name, string description, CommandSender sender, RibbonTab ribbonTab) 
			: base(name, sender, ribbonTab) {

			// Defaults are dialog ID -1, category TXDialog and no tab.
			this._dialogID = -1;
			
			this._dialogCategory = DialogCategory.TXDialog;
		}

		public DialogLauncher2(string name, CommandSender sender, RibbonTab ribbonTab) 
			: this(name, "", sender, ribbonTab) {

		}

		public DialogLauncher2(Dictionary<string, object> properties, CommandSender sender, RibbonTab container) : base(properties, sender, container) {

			// The category must be parsed before the ID, because the ID string is converted
			// relative to that category.
			this._dialogCategory = ((string)properties["dialogCategory"]).ToEnumValue<DialogCategory>(false);

			this._dialogID = ((string)properties["dialogID"]).ToDialogID(this._dialogCategory);

			this._dialogTabIndex = properties.GetValue<Int32>("dialogTab");
		}

		public DialogCategory DialogCategory {
			get {
				return this._dialogCategory;
			}
			set {
				this._dialogCategory = value;
			}
		}

		public Int32 DialogId {
			get {
				return this._dialogID;
			}
			set {
				this._dialogID = value;
			}
		}

		public Nullable<Int32> DialogTab {
			get {
				return this._dialogTabIndex;
			}

			set {
				this._dialogTabIndex = value;
			}
		}

		public override RibbonControlType ControlType {

			get {
				return RibbonControlType.DialogLauncher;
			}
		}

		/// <summary>
		/// Sends the shared image URL together with the category, ID and tab, which may be null.
		/// </summary>
		protected override void PrepareForSerializationInternal(object expando, SerializationDepth fetchType = SerializationDepth.Deep) {

			((dynamic)expando).imageDataURL = ImageDataUrl;

			((dynamic)expando).dialogCategory = this.DialogCategory;

			((dynamic)expando).dialogID = this.DialogId;

			((dynamic)expando).dialogTab = this.DialogTab;
		}
	}
}
