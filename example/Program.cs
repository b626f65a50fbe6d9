// The host's part, and no more: joins the channel as the point-of-sale host does and calls one
// IKsPayChannel member per command, with the member's arguments in order ("-" for null).
using System;
using System.Linq;
using IKsPayBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using suixingPay;

static class Program
{
    static void Main(string[] args)
    {
        IKsPayChannel channel = new SxPay();
        // a[0] is the first argument after the command, so a command given too few arguments
        // throws IndexOutOfRangeException.
        var a = args.Skip(1).Select(x => x == "-" ? null : x).ToArray();
        object result;
        // With no arguments at all, FirstOrDefault gives null, which falls to the usage message.
        switch (args.FirstOrDefault())
        {
            case "Name": result = channel.Name; break;
            case "query": result = channel.query(a[0], a[1], a[2], a[3]); break;
            case "refund": result = channel.refund(a[0], a[1], a[2], a[3], a[4], a[5], a[6]); break;
            // JsPay's reply string and ApplyAuthChannel's bool are printed as they are, not as
            // JSON, and wSettings prints nothing.
            case "JsPay": Console.WriteLine(channel.JsPay(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8])); return;
            case "submit": result = channel.submit(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7]); break;
            case "queryRefund": result = channel.queryRefund(a[0], a[1], a[2]); break;
            case "close": result = channel.close(a[0], a[1], a[2], a[3]); break;
            case "ApplyAuthChannel": Console.WriteLine(channel.ApplyAuthChannel(a[0])); return;
            case "wSettings": channel.wSettings(); return;
            default:
                Console.Error.WriteLine("commands: Name, query, refund, JsPay, submit, queryRefund, close, ApplyAuthChannel, wSettings");
                // Exit code 2 marks an unknown or missing command.
                Environment.Exit(2);
                return;
        }
        // StringEnumConverter writes PayState by its name, for example "PAY_SUCCESS" rather than
        // 1.
        Console.WriteLine(JsonConvert.SerializeObject(result, new StringEnumConverter()));
    }
}
