/*
 * Orders sequences of (Name, Value) parts element by element, and the first unequal pair decides.
 * When one sequence is a prefix of the other, the shorter one sorts first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Views;

public class AlphaNumericComparer : IComparer<IEnumerable<(string Name, int Value)>>
{
    public int Compare(IEnumerable<(string Name, int Value)>? x, IEnumerable<(string Name, int Value)>? y)
    {
        using var xEnumerator = x!.GetEnumerator();
        using var yEnumerator = y!.GetEnumerator();
        while (xEnumerator.MoveNext() && yEnumerator.MoveNext())
        {
            var result = CompareParts(xEnumerator.Current, yEnumerator.Current);
            
            if (result != 0) return result;
        }
        
        return x.Count().CompareTo(y.Count());
    }
    
    /// <summary>
    /// A part with a Name sorts before one whose Name is null. Otherwise names compare ordinally
    /// and Value breaks ties, so ("A", 2) precedes ("A", 10).
    /// </summary>
    private int CompareParts((string Name, int Value) partX, (string Name, int Value) partY)
    {
        var alphaPart = 0;

        if (partX.Name != null && partY.Name != null)
        {
            alphaPart = string.Compare(partX.Name, partY.Name, StringComparison.Ordinal);
        }
        else
        {
            if (partX.Name != null) return -1;
            
            if (partY.Name != null) return 1;
        }
        
        return alphaPart == 0 ? partX.Value.CompareTo(partY.Value) : alphaPart;
    }
}
