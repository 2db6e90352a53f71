/*
 * Data record for one scanned token: its type, its text and the source line and column where it
 * starts.
 */
using System;

namespace Agilent.Vee.SCPITool
{
    class SCPIToken
    {
        /// <summary>
        /// One instance is shared by every caller; its Line and Column stay 0.
        /// </summary>
        private static SCPIToken m_eofToken = new SCPIToken(SCPITokenType.Eof);
        public static SCPIToken EofToken { get { return m_eofToken; } } 

        public SCPITokenType TokenType;
        public String Lexeme;
        public int Line;
        public int Column;

        public SCPIToken() : this(SCPITokenType.Undefined)
        {
        }
        
        public SCPIToken(SCPITokenType tokenType)
        {
            TokenType = tokenType;
            Lexeme = string.Empty;
        }

    }
}
