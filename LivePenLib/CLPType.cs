/*
 * Integer codes used across the library, grouped as nested enums: callback kinds, drawing tools
 * and pen flags.
 */
using System.Windows.Ink;
using System.Windows;

namespace LivePenLib
{ 
   public class CLPType
   {

        public enum ECALLBACK_TYPE : int
        {
            /// <summary>
            /// Members without a value count up from the one before, so laser is 1 and text is 2.
            /// </summary>
            eCALLBACK_NUMBER = 0,
            eCALLBACK_LASER ,
            eCALLBACK_TEXT ,
        }

        public enum EDRAW_TYPE : int
        {
            eDRAW_NONE = 0,
            eDRAW_NORMALPEN ,
            eDRAW_HIGHLIGHTPEN ,
            eDRAW_LINE ,
            eDRAW_LINEARROW ,
            eDRAW_RECTANGE ,
            eDRAW_ELLIPSE ,
            eDRAW_STAMP ,
            eDRAW_ERASER ,
            eDRAW_TEXT,   
            eDRAW_NUMBER ,
            eDRAW_IMAGE, 
        }

        public enum ELPEN_FLAG : int
        {
            eLPEN_FLAG_NONE = 0 ,
            /// <summary>
            /// Flag values are distinct powers of two, so several can be OR-ed into one int.
            /// </summary>
            eLPEN_FLAG_HAS_MOUSE_MOVE = 1,
            eLPEN_FLAG_SHAPE_DRAW = 2,
            eLPEN_FLAG_ADD_CMDSTACK = 4,
            eLPEN_FLAG_TEXT_DRAW = 8 ,
            eLPEN_FLAG_REMOVE_CMDSTACK = 16 ,
        }
        
    }
}
