/*
 * Callback signature for completed actions that carries an exception argument.
 */
using System;

namespace PresentationLibW.ViewModel
{
    public delegate void ActionCompletedHandler(Exception exception);
}
