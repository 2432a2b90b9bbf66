/*
 * Declares a generic delegate type taking four arguments, the fourth passed by reference.
 */
#region "Using"

using System;

#endregion

#region "Delegate"
/// <summary>
/// A method bound to this delegate can reassign the caller's fourth argument.
/// </summary>
internal delegate TResult RefArgumentHandler<T1, T2, T3, T4, TResult>
    (T1 ARG1, T2 ARG2, T3 ARG3, ref T4 ARG4);

#endregion
