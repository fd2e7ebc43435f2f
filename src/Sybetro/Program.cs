/*
 * Runs two System.Threading timers that send RestSharp GET requests, one every 300000 ms and one
 * every 10000 ms, each writing a timestamped console line. It also starts an external process
 * named trk and keeps running until a line is read from standard input.
 */
using System;
using System.Diagnostics;
using System.Threading;
using RestSharp;

namespace Sybetro
{
    class Program
    {
        static void Main(string[] args)
        {
            // Due time 0 fires each callback once at startup, then on its period; callbacks run on
            // thread-pool threads and may overlap.
            Timer priceUpdateTimer = new Timer(updatePrice, null, 0, 300000); // 5 minutes
            Timer uploadServerTimer = new Timer(uploadServer, null, 0, 10000); // 10 secnods

            Process.Start("trk");

            Console.ReadLine();

            // Keeping the timers reachable until after ReadLine stops the garbage collector from
            // reclaiming them, which would end the callbacks.
            GC.KeepAlive(priceUpdateTimer);
            GC.KeepAlive(uploadServerTimer);
        }

        private static void updatePrice(object sender)
        {
            // Clearing here also wipes lines written by the 10-second callback.
            Console.Clear();
            RestClient client = new RestClient("http://settings");
            RestRequest request = new RestRequest("products/upload-server", Method.GET);
            
            IRestResponse response = client.Execute(request);

            Console.WriteLine(DateTime.Now.ToString()+"  - Обновление цены");
        }
        private static void uploadServer(object sender)
        {
            RestClient client = new RestClient("http://api");
            RestRequest request = new RestRequest("sybetro/upload-sales", Method.GET);

            IRestResponse response = client.Execute(request);

            Console.WriteLine(DateTime.Now.ToString() + "  - Отправка на сервер");
        }
    }
}
