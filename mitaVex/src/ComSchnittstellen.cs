/*
 * Declares two COM interfaces: a dispatch-only event interface with one event at dispatch ID 1,
 * and a dual interface with three methods.
 */
using System.Runtime.InteropServices;

[ComVisible(true)]
[Guid("76BBC602-9CBD-40b4-A210-CBB844E7AA70")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ITestEvents
{
    [DispId(1)]
    void TestEvent01();
}

[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("AD89F3A2-E22C-41C2-A075-87D74A0A3F53")]
public interface _Visible_Methods
{
    string WolfHello(string name);
    retObj TesteObjektZurueck();
    retObj CallTalmeFenFunktionen(string Kommandozeile);
}
