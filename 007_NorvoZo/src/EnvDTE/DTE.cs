/*
 * Declares managed COM interop views of the Visual Studio automation objects for documents,
 * projects, project items and the project-item collection. Code can use them to read names, go
 * from a document to its project item and containing project, enumerate items and add a file.
 * Calls reach the native object either through its vtable or by DispId through IDispatch.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    /// <summary>
    /// ComImport with no InterfaceType attribute makes the runtime treat this as a dual interface,
    /// so early-bound calls use vtable slots in declaration order; reordering or inserting members
    /// changes which native slot each call reaches. The SuppressMessage entries only silence code
    /// analysis.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1014:MarkAssembliesWithClsCompliant")]
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
    [ComImport()]
    [DefaultMember("Name")]
    [Guid("63EB5C39-CA8F-498E-9A66-6DD4A27AC95B")]
    public interface Document
    {
        /// <summary>
        /// DispId 103 is the member id used when this property is called late-bound through
        /// IDispatch.
        /// </summary>
        [DispId(103)]
        string FullName
        {
            // The returned BSTR is converted to a managed string.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(103)]
            get;
        }

        /// <summary>
        /// DispId 0 marks the default member, matching DefaultMember("Name") on the interface, so a
        /// late-bound call without a member name yields the name.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
        }

        [DispId(110)]
        ProjectItem ProjectItem
        {
            // Returned as a COM interface pointer that the runtime wraps as ProjectItem.
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1014:MarkAssembliesWithClsCompliant")]
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
    [ComImport()]
    [DefaultMember("Name")]
    [Guid("866311E6-C887-4143-9833-645F5B93F6F1")]
    public interface Project
    {
        [DispId(0)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;

            // The setter passes the new name in only, marshaled as a BSTR.
            [DispId(0)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(202)]
        ProjectItems ProjectItems
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(202)]
            get;
        }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1014:MarkAssembliesWithClsCompliant")]
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
    [ComImport()]
    [Guid("0B48100A-473E-433C-AB8F-66B9739AB620")]
    [DefaultMember("Name")]
    public interface ProjectItem
    {
        [DispId(0)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;

            [DispId(0)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(121)]
        Project ContainingProject
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(121)]
            get;
        }
    }

    /// <summary>
    /// Inheriting IEnumerable lets callers enumerate the collection with foreach;
    /// DefaultMember("Item") together with DispId 0 on Item makes indexed access the default
    /// member.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1014:MarkAssembliesWithClsCompliant")]
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
    [ComImport()]
    [DefaultMember("Item")]
    [Guid("8E2F1269-185E-43C7-8899-950AD2769CCF")]
    public interface ProjectItems : System.Collections.IEnumerable
    {
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals the index as a VARIANT.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ProjectItem Item([In()][MarshalAs(UnmanagedType.Struct)] object index);

        /// <summary>
        /// Passes the file path as a BSTR and returns the resulting project item as an interface
        /// pointer.
        /// </summary>
        [DispId(202)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ProjectItem AddFromFile([In()][MarshalAs(UnmanagedType.BStr)] string FileName);
    }
}
