/*
 * Prints the elevation check, a FILETIME built from two integer arguments as ISO time, and the
 * Chinese-environment check.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using HDTTools;

// Missing arguments count as 0; unparsable ones throw.
int Arg(int i) => args.Length > i ? int.Parse(args[i]) : 0;

Console.WriteLine(Utils.IsElevated());
Console.WriteLine(Utils.ToDateTime(new FILETIME { dwHighDateTime = Arg(0), dwLowDateTime = Arg(1) }).ToString("o"));
Console.WriteLine(Utils.IsChineseEnvironment());
