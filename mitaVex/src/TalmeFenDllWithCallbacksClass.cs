using System;
using System.Runtime.InteropServices;
using mitaVex;

/// <summary>
/// Public Class TalmeFenDllWithCallbacksClass
/// </summary>
/// 
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[ComSourceInterfaces(typeof(ITestEvents))]
[Guid("581B3A54-55E0-4e07-8F37-5C20AAC47A25")]
[ProgId("TalmeFenCSharpDLL2")]
public class TalmeFenDllWithCallbacksClass
{
    /// <summary>
    /// custom callback delegate
    /// </summary>
    public delegate void TestEvent01_Delegate();

    /// <summary>
    /// custom event declaration based on custom delegate (callback)
    /// </summary>
    public event TestEvent01_Delegate TestEvent01;

    public void TriggerEvent()
    {
        //raise the event to client
        if (TestEvent01 != null)
            TestEvent01();
    }

    public string WolfHello(String name)
    {
        TriggerEvent();

        return "Hello nach TriggerEvent " + name;
    }
    public retObj TesteObjektZurueck()
    {
        return new retObj(12, "wout", "werr");
    }

    public retObj CallTalmeFenFunktionen(String Kommandozeile)
    {
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        Ausgabe.InitFuerDLL();
        int erg = Program.dispatch(Tools.SplitArgs(Kommandozeile));
        return new retObj(erg, Ausgabe.GetStdOut(), Ausgabe.GetStdErr());
    }
}
