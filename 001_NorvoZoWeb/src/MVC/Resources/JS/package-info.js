// The package the editor page was rendered by: { Name, Version, PackageSource }.
var NorvoZoPackageInfo = __INFO_OBJECT__;
