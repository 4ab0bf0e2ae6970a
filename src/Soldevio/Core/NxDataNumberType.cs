/*
 * Byte tags for data kinds: 1 for boolean, 2 through 9 for the integer widths, 10 for string and
 * 11 for arrays. These are constants only, with no code that reads or writes them.
 */
using Soldevio;
using LitJson;

namespace Soldevio.Core
{
    public class NxDataNumberType
    {
        public const byte Data_Boolean = 1;

        // BaseValue
        public const byte Data_Byte = 2;
        public const byte Data_SByte = 3;
        public const byte Data_Int16 = 4;
        public const byte Data_UInt16 = 5;
        public const byte Data_Int32 = 6;
        public const byte Data_UInt32 = 7;
        public const byte Data_Int64 = 8;
        public const byte Data_UInt64 = 9;

        // BaseType
        public const byte Data_String = 10;

        // Group
        public const byte Data_Array = 11;

    }
}
