/*
 * Resolves the value for a named tag: CheckItem matches on Name, then uses Value either as literal
 * text or as an attribute name to look up.
 */
using System;

namespace EVRALIX.Project.TRD
{
 public class TRDDocumentItem
 {
  public TRDDocumentItem(String name)
  {
   Name = name;
   Value = String.Empty;
  }
  public String Name { get; set; }
  public String Value { get; set; }
  public ItemSource Source { get; set; }
  public CheckReturn CheckItem
    (String name, Types.AttributeCollection designAttributes, Types.AttributeCollection itemAttributes, ref String value)
  { // look for a <!--@==...--> tag
   // On a name mismatch, value is left as the caller passed it.
   if (Name != name)  return CheckReturn.NoMatch;
   Types.Attr attr;
   switch(Source)
   { case ItemSource.ExplicitText:  value = Value;  break;
     // A null collection or an unknown attribute name gives MatchNoValue and leaves value
     // unchanged.
     case ItemSource.DesignAttribute:
       if(designAttributes == null) return CheckReturn.MatchNoValue;
       attr = designAttributes.FindAttibuteByName(Value);
       if(attr == null)  return CheckReturn.MatchNoValue;
       value = attr.ToString(); break;
     case ItemSource.ItemAttribute:
       if(itemAttributes == null)  return CheckReturn.MatchNoValue;
       attr = itemAttributes.FindAttibuteByName(Value);
       if(attr == null)  return CheckReturn.MatchNoValue;
       value = attr.ToString();  break;
    }
   // Any Source outside the three cases also reaches here with value unassigned.
   return CheckReturn.Success;
  }
 }
}
