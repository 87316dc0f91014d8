/*
 * Wraps a list of WeaponData records in a field named Data.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonWeaponData 
{
   public List<WeaponData> Data;
}
