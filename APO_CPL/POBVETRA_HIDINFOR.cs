/*
 * Sequential layout keeps the eight fields in declared order, so the struct marshals to native
 * memory with fields in that order.
 */
using System.Runtime.InteropServices;

namespace APO_CPL
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POBVETRA_HIDINFOR
    {
        public int FunctionMsg;

        public int ButtonType;

        public int dwPinPos;

        public int MODE_STATUS;

        public FormFactor JackType;

        public EDataFlow DataFlow;

        public int bLedRelate;

        public int bCheckPress;
    }
}
