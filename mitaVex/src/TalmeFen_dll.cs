/*
 * Exposes command functions to COM callers through the _Visible_Methods interface.
 * CallTalmeFenFunktionen runs a command line through Program.dispatch with output captured in
 * memory, and returns the exit code and the captured text together in a retObj.
 */
using System;
using System.Runtime.InteropServices;
using mitaVex;

/// <summary>
/// Public Class TalmeFenDll
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
[Guid("59C5D812-C161-4D25-9AAE-F7E759007D32")]
[ProgId("TalmeFenCSharpDLL")]

public class TalmeFenDll : _Visible_Methods
{

    public string WolfHello(String name)
    {
        return "Hello " + name;
    }
    public retObj TesteObjektZurueck()
    {
        return new retObj(12, "wout", "werr");
    }

    public retObj CallTalmeFenFunktionen(String Kommandozeile)
    {
        // Registers the code-page encoding provider before dispatch, so the commands can use
        // legacy code-page encodings.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        Ausgabe.InitFuerDLL();
        int erg = Program.dispatch(Tools.SplitArgs(Kommandozeile));
        return new retObj(erg, Ausgabe.GetStdOut(), Ausgabe.GetStdErr());
    }
}

public class retObj
{
    public int ErrNr;
    public string stdout;
    public string stderr;

    public retObj(int ErrNo, string stdout, string stderr)
    {
        ErrNr = ErrNo;
        this.stdout = stdout;
        this.stderr = stderr;
    }
}
