/*
 * Signature of the events that pass a sender and a text message.
 */
using System;

namespace ConnLib
{
    public delegate void MessageHandler(object sender, String message);
}
