/*
 * Supplies the fixed names of three calibration standards as static read-only strings that other
 * code can reference instead of repeating the literal text.
 */
using System;
namespace Agilent.TMDeveloper.ComponentModel.Services
{
    public static class CalibrationStandards
    {
        public static readonly String AnsiNcslZ540dot1year1996 =
            "ANSI/NCSL Z540.1-1996";

        public static readonly String AnsiNcslZ540dot3year2006 =
            "ANSI/NCSL Z540.3-2006";

        public static readonly String IsoIec17025year2005 =
             "ISO/IEC 17025:2005";
    }
}
