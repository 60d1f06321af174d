/*
 * A flags enum; ViewSaveReport is 3, both bits, so test modes with masks.
 */
using System;

namespace EVRALIX.Reports;

[Flags()]
public enum OperatingMode
{
    None = 0,
    ViewReport = 1,
    SaveReport = 2,
    ViewSaveReport = ViewReport | SaveReport
}
