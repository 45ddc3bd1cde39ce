/*
 * Extension helpers that read or replace the low and high 16-bit halves of a uint and build a uint
 * from two halves.
 */
using System;

namespace Engine.Common
{
    // -------------------------------------------------------------------------------
    public static class Bits
    {
        //-------------------------------------------------
        public static uint LowWord(this uint theValue)
        {
            return theValue & (uint)UInt16.MaxValue;
        }

        public static uint LowWord(this uint theValue, uint theLowValue)
        {
            // Example: LowWord(0x12345678, 0xABCD) returns 0x1234ABCD.
            return (theValue & 0xFFFF0000) + (theLowValue & UInt16.MaxValue);
        }

        // -------------------------------------------------
        public static uint HighWord(this uint theValue)
        {
            return (theValue & 0xFFFF0000) >> 16;
        }

        public static uint HighWord(this uint theValue, uint theHighValue)
        {
            // Example: HighWord(0x12345678, 0xABCD) returns 0xABCD5678. Bits of theHighValue above
            // 16 are shifted out of the 32-bit result.
            return (theValue & UInt16.MaxValue) + (theHighValue << 16);
        }

        // -------------------------------------------------
        public static uint Word(uint theLowValue, uint theHighValue)
        {
            // Example: Word(0x5678, 0x1234) returns 0x12345678.
            return (theLowValue & UInt16.MaxValue) + (theHighValue << 16);
        }
    }
}
