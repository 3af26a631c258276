/*
 * Imports System for IntPtr; the delegate takes a native pointer and a uint.
 */
using System;

namespace APO_CPL
{
    public delegate void pGPIOCallBack(IntPtr pHidObj, uint dw);
}
