/*
 * Does the part of the Windows program that loads TalmeFen's COM classes by ProgId (there is no COM
 * here): creates each class and calls it with the command line given to this example.
 * Aufruf: dotnet run --project mitaVex/example -- "GetMailText -FilenameWin mail.eml -BodyTypeToGet Subject"
 */
using System;

class TalmeFenBeispiel
{
    static void Main(string[] args)
    {
        string kommandozeile = string.Join(" ", args);

        var dll = new TalmeFenDll();
        Console.WriteLine(dll.WolfHello("Welt"));
        Zeige(dll.TesteObjektZurueck());
        Zeige(dll.CallTalmeFenFunktionen(kommandozeile));

        var dll2 = new TalmeFenDllWithCallbacksClass();
        Console.WriteLine(dll2.WolfHello("Welt"));
        Zeige(dll2.TesteObjektZurueck());
        Zeige(dll2.CallTalmeFenFunktionen(kommandozeile));
    }

    static void Zeige(retObj r)
    {
        Console.WriteLine("ErrNr: " + r.ErrNr);
        Console.WriteLine("stdout: " + r.stdout);
        Console.WriteLine("stderr: " + r.stderr);
    }
}
