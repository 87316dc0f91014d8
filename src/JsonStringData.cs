/*
 * Wraps a list of StringData records in a field named Data.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonStringData 
{
   public List<StringData> Data;
}
