/*
 * Two comparers order SortItem records by either the primary or the secondary integer key, so a
 * sort can use one key alone.
 */
namespace App.Automation
{
	internal class SortItem { internal int PrimaryKey, SecondaryKey; }

	internal	class PrimaryKeyComparer	:	System.Collections.Generic.IComparer<SortItem>	 
	{
		int	System.Collections.Generic.IComparer<SortItem>.Compare(SortItem	e	,	SortItem	s)	
		{
			// The key difference gives the sign, so keys 3 and 7 give -4 and equal keys give zero.
			return	e.PrimaryKey	-	s.PrimaryKey;
		}
	}
	internal class SecondaryKeyComparer	:	System.Collections.Generic.IComparer<SortItem>
	{
		int	System.Collections.Generic.IComparer<SortItem>.Compare(SortItem	e	,	SortItem	s)
		{
			return	e.SecondaryKey	-	s.SecondaryKey	;
		}
	}
}
