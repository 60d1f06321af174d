/*
 * Declares a class whose parameterless constructor holds no state or logic.
 */
using EVRALIX.TXTextControl;

namespace EVRALIX.TXTextControl
{
 public class TextControlCore
 {
 public TextControlCore()
 {
 
 }
 }
}
