/*
 * Writes every message to standard error only; Source, MsgType and Option don't change what is
 * written.
 */
using System;

namespace TORTERIO.TORTERIOTools
{
    public class TORTERIOMessaging
    {
        public enum MsgTypes
        {
            tShowMessageAlways
        }

        // Meldung anzeigen: hier auf die Standardfehlerausgabe
        public static void MessageAdd2(string Message, object Source, MsgTypes MsgType, bool Option)
        {
            Console.Error.WriteLine(Message);
        }
    }
}
