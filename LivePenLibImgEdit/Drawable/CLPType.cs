/*
 * Nested enumerations of integer codes for drawing tools, pen state flags, canvas layers and
 * callback kinds.
 */
namespace LivePenLibImgEdit.Drawable
{
    public class CLPType
    {
        public enum EDRAW_TYPE
        {
            /// <summary>
            /// Later members count up from zero, so eDRAW_STAMP is 7 and eDRAW_IMAGE is 11, and
            /// inserting a member shifts every value after it.
            /// </summary>
            eDRAW_NONE = 0,
            eDRAW_NORMALPEN,
            eDRAW_HIGHLIGHTPEN,
            eDRAW_LINE,
            eDRAW_LINEARROW,
            eDRAW_RECTANGE,
            eDRAW_ELLIPSE,
            eDRAW_STAMP,
            eDRAW_ERASER,
            eDRAW_TEXT,
            eDRAW_NUMBER,
            eDRAW_IMAGE
        };

        public enum ELPEN_FLAG
        {
            /// <summary>
            /// Each flag is a distinct bit, so flags combine with OR: 0x01 | 0x04 gives 0x05.
            /// </summary>
            eLPEN_FLAG_NONE = 0x00,
            eLPEN_FLAG_HAS_MOUSE_MOVE = 0x01,
            eLPEN_FLAG_SHAPE_DRAW = 0x02,
            eLPEN_FLAG_ADD_CMDSTACK = 0x04,
            eLPEN_FLAG_TEXT_DRAW = 0x08,
            eLPEN_FLAG_REMOVE_CMDSTACK = 0x10,
        };

        public enum ECANVAS_TYPE
        {
            eCANVAS_FRONT = 0,
            eCANVAS_BACK,
        };

        public enum ECALLBACK_TYPE
        {
            eCALLBACK_NUMBER = 0,
            eCALLBACK_LASER,
            eCALLBACK_TEXT
        };
    }
}
