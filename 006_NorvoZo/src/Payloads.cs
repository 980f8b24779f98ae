// The payload classes the worker sends to the client as JSON: each is a read-only pair, triple ... of
// values, named by the properties their readers read (JavaScriptSerializer writes public properties): the
// client's lower-case names, the web parts' Start, Length and DocData.

internal sealed class ValueArgs<TValue>
{
    public ValueArgs(TValue value)
    {
        this.value = value;
    }

    public TValue value { get; }
}

internal sealed class ValueArgWrapper<TValue>
{
    public ValueArgWrapper(TValue value)
    {
        this.value = value;
    }

    public TValue value { get; }
}

internal sealed class ValueWrapper<TValue>
{
    public ValueWrapper(TValue value)
    {
        this.value = value;
    }

    public TValue value { get; }
}

internal sealed class ListArgsWrapper<TList>
{
    public ListArgsWrapper(TList list)
    {
        this.list = list;
    }

    public TList list { get; }
}

internal sealed class SingleArgWrapper<TValue>
{
    public SingleArgWrapper(TValue value)
    {
        this.value = value;
    }

    public TValue value { get; }
}

internal sealed class LogEntry<TMessage>
{
    public LogEntry(TMessage message)
    {
        this.message = message;
    }

    public TMessage message { get; }
}

internal sealed class MergeBlockData<TName>
{
    public MergeBlockData(TName name)
    {
        this.name = name;
    }

    public TName name { get; }
}

internal sealed class HyperlinkData<TTarget>
{
    public HyperlinkData(TTarget target)
    {
        this.target = target;
    }

    public TTarget target { get; }
}

internal sealed class CommandPayload<TId>
{
    public CommandPayload(TId id)
    {
        this.id = id;
    }

    public TId id { get; }
}

internal sealed class DictionaryInfoList<TInfo>
{
    public DictionaryInfoList(TInfo info)
    {
        this.info = info;
    }

    public TInfo info { get; }
}

internal sealed class DictionaryStatusList<TDictionaries>
{
    public DictionaryStatusList(TDictionaries dictionaries)
    {
        this.dictionaries = dictionaries;
    }

    public TDictionaries dictionaries { get; }
}

internal sealed class ItemPairArrayState<TItems>
{
    public ItemPairArrayState(TItems items)
    {
        this.items = items;
    }

    public TItems items { get; }
}

internal sealed class SelectedItemState<TSelectedItem>
{
    public SelectedItemState(TSelectedItem selectedItem)
    {
        this.selectedItem = selectedItem;
    }

    public TSelectedItem selectedItem { get; }
}

internal sealed class CommandResponse<TCommand>
{
    public CommandResponse(TCommand command)
    {
        this.command = command;
    }

    public TCommand command { get; }
}

internal sealed class CommandResponse<TCommand, TSuccess>
{
    public CommandResponse(TCommand command, TSuccess success)
    {
        this.command = command;
        this.success = success;
    }

    public TCommand command { get; }
    public TSuccess success { get; }
}

internal sealed class AddIndexResponse<TCommand, TResult>
{
    public AddIndexResponse(TCommand command, TResult result)
    {
        this.command = command;
        this.result = result;
    }

    public TCommand command { get; }
    public TResult result { get; }
}

internal sealed class ItemsResponse<TCommand, TItems>
{
    public ItemsResponse(TCommand command, TItems items)
    {
        this.command = command;
        this.items = items;
    }

    public TCommand command { get; }
    public TItems items { get; }
}

internal sealed class CommandPayload2<TCommand, TFields>
{
    public CommandPayload2(TCommand command, TFields fields)
    {
        this.command = command;
        this.fields = fields;
    }

    public TCommand command { get; }
    public TFields fields { get; }
}

internal sealed class SpellReply<TType, TData>
{
    public SpellReply(TType type, TData data)
    {
        this.type = type;
        this.data = data;
    }

    public TType type { get; }
    public TData data { get; }
}

internal sealed class NamedWordList<TName, TWords>
{
    public NamedWordList(TName name, TWords words)
    {
        this.name = name;
        this.words = words;
    }

    public TName name { get; }
    public TWords words { get; }
}

internal sealed class DictionaryStatus<TName, TLoaded>
{
    public DictionaryStatus(TName name, TLoaded loaded)
    {
        this.name = name;
        this.loaded = loaded;
    }

    public TName name { get; }
    public TLoaded loaded { get; }
}

internal sealed class DictionaryLookupResult<TTargetName, TIsBookmarkRef>
{
    public DictionaryLookupResult(TTargetName targetName, TIsBookmarkRef isBookmarkRef)
    {
        this.targetName = targetName;
        this.isBookmarkRef = isBookmarkRef;
    }

    public TTargetName targetName { get; }
    public TIsBookmarkRef isBookmarkRef { get; }
}

internal sealed class NamedValue<TUid, TValue>
{
    public NamedValue(TUid uid, TValue value)
    {
        this.uid = uid;
        this.value = value;
    }

    public TUid uid { get; }
    public TValue value { get; }
}

internal sealed class SizeValue<TWidth, THeight>
{
    public SizeValue(TWidth width, THeight height)
    {
        this.width = width;
        this.height = height;
    }

    public TWidth width { get; }
    public THeight height { get; }
}

internal sealed class NodePayload<TType, THashcode>
{
    public NodePayload(TType type, THashcode hashcode)
    {
        this.type = type;
        this.hashcode = hashcode;
    }

    public TType type { get; }
    public THashcode hashcode { get; }
}

internal sealed class PairPayload<TMergeBlocks, TMergeFields>
{
    public PairPayload(TMergeBlocks mergeBlocks, TMergeFields mergeFields)
    {
        this.mergeBlocks = mergeBlocks;
        this.mergeFields = mergeFields;
    }

    public TMergeBlocks mergeBlocks { get; }
    public TMergeFields mergeFields { get; }
}

internal sealed class SidebarStateData<TComments, TActiveHashCode>
{
    public SidebarStateData(TComments comments, TActiveHashCode activeHashCode)
    {
        this.comments = comments;
        this.activeHashCode = activeHashCode;
    }

    public TComments comments { get; }
    public TActiveHashCode activeHashCode { get; }
}

internal sealed class StringPair<TCaption, TMessage>
{
    public StringPair(TCaption caption, TMessage message)
    {
        this.caption = caption;
        this.message = message;
    }

    public TCaption caption { get; }
    public TMessage message { get; }
}

internal sealed class TextValuePair<TText, TValue>
{
    public TextValuePair(TText text, TValue value)
    {
        this.text = text;
        this.value = value;
    }

    public TText text { get; }
    public TValue value { get; }
}

internal sealed class DocumentLinkData<TText, TTargetName>
{
    public DocumentLinkData(TText text, TTargetName targetName)
    {
        this.text = text;
        this.targetName = targetName;
    }

    public TText text { get; }
    public TTargetName targetName { get; }
}

internal sealed class HypertextLinkData<TText, TTarget>
{
    public HypertextLinkData(TText text, TTarget target)
    {
        this.text = text;
        this.target = target;
    }

    public TText text { get; }
    public TTarget target { get; }
}

internal sealed class FormatPreview<TFormat, TPreview>
{
    public FormatPreview(TFormat format, TPreview preview)
    {
        this.format = format;
        this.preview = preview;
    }

    public TFormat format { get; }
    public TPreview preview { get; }
}

internal sealed class DialogPayload<TResources, TResourceName>
{
    public DialogPayload(TResources resources, TResourceName resourceName)
    {
        this.resources = resources;
        this.resourceName = resourceName;
    }

    public TResources resources { get; }
    public TResourceName resourceName { get; }
}

internal sealed class DataTuple<TId, TStage>
{
    public DataTuple(TId id, TStage stage)
    {
        this.id = id;
        this.stage = stage;
    }

    public TId id { get; }
    public TStage stage { get; }
}

internal sealed class DataTuple<TId, TStage, TIsEmpty>
{
    public DataTuple(TId id, TStage stage, TIsEmpty isEmpty)
    {
        this.id = id;
        this.stage = stage;
        this.isEmpty = isEmpty;
    }

    public TId id { get; }
    public TStage stage { get; }
    public TIsEmpty isEmpty { get; }
}

internal sealed class DataTuple<TId, TData, TSegments, TIndex, TStage>
{
    public DataTuple(TId id, TData data, TSegments segments, TIndex index, TStage stage)
    {
        this.id = id;
        this.data = data;
        this.segments = segments;
        this.index = index;
        this.stage = stage;
    }

    public TId id { get; }
    public TData data { get; }
    public TSegments segments { get; }
    public TIndex index { get; }
    public TStage stage { get; }
}

internal sealed class ItemMessage<TText, TValue, THidden>
{
    public ItemMessage(TText text, TValue value, THidden hidden)
    {
        this.text = text;
        this.value = value;
        this.hidden = hidden;
    }

    public TText text { get; }
    public TValue value { get; }
    public THidden hidden { get; }
}

internal sealed class RangeResponse<TCommand, TStart, TLength>
{
    public RangeResponse(TCommand command, TStart start, TLength length)
    {
        this.command = command;
        this.Start = start;
        this.Length = length;
    }

    public TCommand command { get; }
    public TStart Start { get; }
    public TLength Length { get; }
}

internal sealed class StreamResponse<TCommand, TData, TStreamType>
{
    public StreamResponse(TCommand command, TData data, TStreamType streamType)
    {
        this.command = command;
        this.DocData = data;
        this.streamType = streamType;
    }

    public TCommand command { get; }
    public TData DocData { get; }
    public TStreamType streamType { get; }
}

internal sealed class EventSource<TType, TName, TContainerName>
{
    public EventSource(TType type, TName name, TContainerName containerName)
    {
        this.type = type;
        this.name = name;
        this.containerName = containerName;
    }

    public TType type { get; }
    public TName name { get; }
    public TContainerName containerName { get; }
}

internal sealed class ControlEvent<TEventName, TSource, TArgs>
{
    public ControlEvent(TEventName eventName, TSource source, TArgs args)
    {
        this.eventName = eventName;
        this.source = source;
        this.args = args;
    }

    public TEventName eventName { get; }
    public TSource source { get; }
    public TArgs args { get; }
}

internal sealed class DialogRequest<TDetails, TValues>
{
    public DialogRequest(TDetails details, TValues values)
    {
        this.details = details;
        this.values = values;
    }

    public TDetails details { get; }
    public TValues values { get; }
}

internal sealed class DialogRequest2<TImage, TCaption, TTileSize>
{
    public DialogRequest2(TImage image, TCaption caption, TTileSize tileSize)
    {
        this.image = image;
        this.caption = caption;
        this.tileSize = tileSize;
    }

    public TImage image { get; }
    public TCaption caption { get; }
    public TTileSize tileSize { get; }
}

internal sealed class DrawShapeData<TKind, TLocation, TSize>
{
    public DrawShapeData(TKind kind, TLocation location, TSize size)
    {
        this.kind = kind;
        this.location = location;
        this.size = size;
    }

    public TKind kind { get; }
    public TLocation location { get; }
    public TSize size { get; }
}

internal sealed class CaretState<TVisibility, TSize, TLocation, TDirection>
{
    public CaretState(TVisibility visibility, TSize size, TLocation location, TDirection direction)
    {
        this.visibility = visibility;
        this.size = size;
        this.location = location;
        this.direction = direction;
    }

    public TVisibility visibility { get; }
    public TSize size { get; }
    public TLocation location { get; }
    public TDirection direction { get; }
}

internal sealed class ScrollCommand<TScrollDelta, TTiles, TComponentType, TId>
{
    public ScrollCommand(TScrollDelta scrollDelta, TTiles tiles, TComponentType componentType, TId id)
    {
        this.scrollDelta = scrollDelta;
        this.tiles = tiles;
        this.componentType = componentType;
        this.id = id;
    }

    public TScrollDelta scrollDelta { get; }
    public TTiles tiles { get; }
    public TComponentType componentType { get; }
    public TId id { get; }
}

internal sealed class ImageRequestValues<TImageName, TImageKind, TCulture, TImageDataURL>
{
    public ImageRequestValues(TImageName imageName, TImageKind imageKind, TCulture culture, TImageDataURL imageDataURL)
    {
        this.imageName = imageName;
        this.imageKind = imageKind;
        this.culture = culture;
        this.imageDataURL = imageDataURL;
    }

    public TImageName imageName { get; }
    public TImageKind imageKind { get; }
    public TCulture culture { get; }
    public TImageDataURL imageDataURL { get; }
}

internal sealed class ComboBoxStateMessage<TName, TContainerName, TStateType, TValue>
{
    public ComboBoxStateMessage(TName name, TContainerName containerName, TStateType stateType, TValue value)
    {
        this.name = name;
        this.containerName = containerName;
        this.stateType = stateType;
        this.value = value;
    }

    public TName name { get; }
    public TContainerName containerName { get; }
    public TStateType stateType { get; }
    public TValue value { get; }
}

internal sealed class ComboBoxCommandMessage<TName, TContainerName, TCommandType, TValue>
{
    public ComboBoxCommandMessage(TName name, TContainerName containerName, TCommandType commandType, TValue value)
    {
        this.name = name;
        this.containerName = containerName;
        this.commandType = commandType;
        this.value = value;
    }

    public TName name { get; }
    public TContainerName containerName { get; }
    public TCommandType commandType { get; }
    public TValue value { get; }
}

internal sealed class CheckBoxStateMessage<TName, TContainerName, TStateType, TValue>
{
    public CheckBoxStateMessage(TName name, TContainerName containerName, TStateType stateType, TValue value)
    {
        this.name = name;
        this.containerName = containerName;
        this.stateType = stateType;
        this.value = value;
    }

    public TName name { get; }
    public TContainerName containerName { get; }
    public TStateType stateType { get; }
    public TValue value { get; }
}

internal sealed class ListBoxStateMessage<TName, TStateType, TContainerName, TValue>
{
    public ListBoxStateMessage(TName name, TStateType stateType, TContainerName containerName, TValue value)
    {
        this.name = name;
        this.stateType = stateType;
        this.containerName = containerName;
        this.value = value;
    }

    public TName name { get; }
    public TStateType stateType { get; }
    public TContainerName containerName { get; }
    public TValue value { get; }
}

internal sealed class ControlStateMessage<TName, TStateType, TValue, TContainerName>
{
    public ControlStateMessage(TName name, TStateType stateType, TValue value, TContainerName containerName)
    {
        this.name = name;
        this.stateType = stateType;
        this.value = value;
        this.containerName = containerName;
    }

    public TName name { get; }
    public TStateType stateType { get; }
    public TValue value { get; }
    public TContainerName containerName { get; }
}

internal sealed class CollectionChangeData<TAction, TStartingIndex, TNewItems, TOldItems>
{
    public CollectionChangeData(TAction action, TStartingIndex startingIndex, TNewItems newItems, TOldItems oldItems)
    {
        this.action = action;
        this.startingIndex = startingIndex;
        this.newItems = newItems;
        this.oldItems = oldItems;
    }

    public TAction action { get; }
    public TStartingIndex startingIndex { get; }
    public TNewItems newItems { get; }
    public TOldItems oldItems { get; }
}

internal sealed class FileTypeGroup<TAll, TDocuments, TImages, TDatabases>
{
    public FileTypeGroup(TAll all, TDocuments documents, TImages images, TDatabases databases)
    {
        this.all = all;
        this.documents = documents;
        this.images = images;
        this.databases = databases;
    }

    public TAll all { get; }
    public TDocuments documents { get; }
    public TImages images { get; }
    public TDatabases databases { get; }
}

internal sealed class ToolbarIcons<TOpenFile, TPrintLayout, TDataSource, TInsertImage>
{
    public ToolbarIcons(TOpenFile openFile, TPrintLayout printLayout, TDataSource dataSource, TInsertImage insertImage)
    {
        this.openFile = openFile;
        this.printLayout = printLayout;
        this.dataSource = dataSource;
        this.insertImage = insertImage;
    }

    public TOpenFile openFile { get; }
    public TPrintLayout printLayout { get; }
    public TDataSource dataSource { get; }
    public TInsertImage insertImage { get; }
}

internal sealed class InputPositionData<TColumn, TLine, TPage, TSection, TTextPosition>
{
    public InputPositionData(TColumn column, TLine line, TPage page, TSection section, TTextPosition textPosition)
    {
        this.column = column;
        this.line = line;
        this.page = page;
        this.section = section;
        this.textPosition = textPosition;
    }

    public TColumn column { get; }
    public TLine line { get; }
    public TPage page { get; }
    public TSection section { get; }
    public TTextPosition textPosition { get; }
}

internal sealed class ListItemStateArgs<TListBoxName, TItemState, TContainerName, TText, TValue, TUid>
{
    public ListItemStateArgs(TListBoxName listBoxName, TItemState itemState, TContainerName containerName, TText text, TValue value, TUid uid)
    {
        this.listBoxName = listBoxName;
        this.itemState = itemState;
        this.containerName = containerName;
        this.text = text;
        this.value = value;
        this.uid = uid;
    }

    public TListBoxName listBoxName { get; }
    public TItemState itemState { get; }
    public TContainerName containerName { get; }
    public TText text { get; }
    public TValue value { get; }
    public TUid uid { get; }
}

internal sealed class OpenFileDialogConfig<TBtnCancel, TBtnOpen, TLblFileName, TLblFileType, TTitle, TAltTxtFileName, TAltTxtDirName, TFileTypes, TIcons>
{
    public OpenFileDialogConfig(TBtnCancel btnCancel, TBtnOpen btnOpen, TLblFileName lblFileName, TLblFileType lblFileType, TTitle title, TAltTxtFileName altTxtFileName, TAltTxtDirName altTxtDirName, TFileTypes fileTypes, TIcons icons)
    {
        this.btnCancel = btnCancel;
        this.btnOpen = btnOpen;
        this.lblFileName = lblFileName;
        this.lblFileType = lblFileType;
        this.title = title;
        this.altTxtFileName = altTxtFileName;
        this.altTxtDirName = altTxtDirName;
        this.fileTypes = fileTypes;
        this.icons = icons;
    }

    public TBtnCancel btnCancel { get; }
    public TBtnOpen btnOpen { get; }
    public TLblFileName lblFileName { get; }
    public TLblFileType lblFileType { get; }
    public TTitle title { get; }
    public TAltTxtFileName altTxtFileName { get; }
    public TAltTxtDirName altTxtDirName { get; }
    public TFileTypes fileTypes { get; }
    public TIcons icons { get; }
}

internal sealed class SpellCheckOptions<TLblIgnoreUppercase, TItmUppercaseAll, TItmUppercaseOnlyCorrect, TLblIgnoreWordWithNumbers, TLblIgnoreInternetAddresses, TLblIgnoreEmailAddresses, TLblFlagRepeatedWords, TLblIgnoreCase, TItmCaseAll, TItmCaseWordBeginAlways, TItmCaseWordBeginIsUpper>
{
    public SpellCheckOptions(TLblIgnoreUppercase lblIgnoreUppercase, TItmUppercaseAll itmUppercaseAll, TItmUppercaseOnlyCorrect itmUppercaseOnlyCorrect, TLblIgnoreWordWithNumbers lblIgnoreWordWithNumbers, TLblIgnoreInternetAddresses lblIgnoreInternetAddresses, TLblIgnoreEmailAddresses lblIgnoreEmailAddresses, TLblFlagRepeatedWords lblFlagRepeatedWords, TLblIgnoreCase lblIgnoreCase, TItmCaseAll itmCaseAll, TItmCaseWordBeginAlways itmCaseWordBeginAlways, TItmCaseWordBeginIsUpper itmCaseWordBeginIsUpper)
    {
        this.lblIgnoreUppercase = lblIgnoreUppercase;
        this.itmUppercaseAll = itmUppercaseAll;
        this.itmUppercaseOnlyCorrect = itmUppercaseOnlyCorrect;
        this.lblIgnoreWordWithNumbers = lblIgnoreWordWithNumbers;
        this.lblIgnoreInternetAddresses = lblIgnoreInternetAddresses;
        this.lblIgnoreEmailAddresses = lblIgnoreEmailAddresses;
        this.lblFlagRepeatedWords = lblFlagRepeatedWords;
        this.lblIgnoreCase = lblIgnoreCase;
        this.itmCaseAll = itmCaseAll;
        this.itmCaseWordBeginAlways = itmCaseWordBeginAlways;
        this.itmCaseWordBeginIsUpper = itmCaseWordBeginIsUpper;
    }

    public TLblIgnoreUppercase lblIgnoreUppercase { get; }
    public TItmUppercaseAll itmUppercaseAll { get; }
    public TItmUppercaseOnlyCorrect itmUppercaseOnlyCorrect { get; }
    public TLblIgnoreWordWithNumbers lblIgnoreWordWithNumbers { get; }
    public TLblIgnoreInternetAddresses lblIgnoreInternetAddresses { get; }
    public TLblIgnoreEmailAddresses lblIgnoreEmailAddresses { get; }
    public TLblFlagRepeatedWords lblFlagRepeatedWords { get; }
    public TLblIgnoreCase lblIgnoreCase { get; }
    public TItmCaseAll itmCaseAll { get; }
    public TItmCaseWordBeginAlways itmCaseWordBeginAlways { get; }
    public TItmCaseWordBeginIsUpper itmCaseWordBeginIsUpper { get; }
}
