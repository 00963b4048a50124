using System;
using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// It defines no value, and it defines the default value of the value set here when no value is defined.
    /// </summary>
    public static class LedPatternDefaultValueSettings
    {
        /// <summary>
        /// default value of LedPattern Object
        /// </summary>
        public static readonly byte ParametersDefaultValue = 255;
    }


    /// <summary>
    /// What kind of LED Pattern is defined dictionaryize.
    /// 
    /// I don't recommend that you use LED Missing.
    /// 
    /// </summary>
    public class LedPatternType
    {
        /// <summary>
        /// Defined pattern types
        /// </summary>
        public Dictionary<char, string> LedPatternTypeDictory { get; } = new Dictionary<char, string>()
        {
            { '0' , "None"},
            { '1' , "C1 , Vx , Rtr5B , Dx"},
            { '2' , "C1 , Vx , RB , Dx"},
            { '3' , "C1 , Vx , RB , Dx"},
            { '4' , "C1 , Vx , RB , Dx"},
            { '5' , "C2 , C3 , C4 , Vx , Dx"},
            { '6' , "C2 , C3 , C4 , Vx , Dx"},
            { '7' , "C2 , C3 , C4 , Vx , Dx"},
            { '8' , "V1"},
            { '9' , "C1 , V1 , RB"}
        };

        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : Initial index value of pattern type
        /// </summary>
        public uint LedPatternTypeZeroIndex { get; } = 0;

        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : Pattern type One maximum index value
        /// </summary>
        public uint LedPatternTypeOneMaxIndex { get; } = 4;


        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : Pattern type Two maximum index value
        /// </summary>
        public uint LedPatternTypeTwoMaxIndex { get; } = 7;

        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : Pattern type Three maximum index value
        /// </summary>
        public uint LedPatternTypeThreeMaxIndex { get; } = 9;


        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : temporary varible
        /// </summary>
        public uint LedPatternTypeOnePaletteNums { get; } = 1;

        /// <summary>
        /// -------------- Internal field -------------
        /// Data element used in this class : temporary varible
        /// </summary>
        public uint LedPatternTypeTwoPaletteNums { get; } = 3;
    }


    /// <summary>
    /// Error content definition dictionarize
    /// </summary>
    public class ErrorDict
    {
        /// <summary>
        /// error dictionary
        /// </summary>
        public Dictionary<byte, string> MsgErrorDict { get; } = new Dictionary<byte, string>()
        {
            { 0, "no error" },
            { 1, "channel error"},
            { 2, "pattern index error"},
            { 3, "maxBrightness error"},
            { 4, "pattle count error" },
            { 5, "rainbow error" },
            { 6, "speed error" }
        };
    }
}
