/*
 * Defines a Windows form whose explicit disposal shuts down the whole process.
 */
using System;
using System.Windows.Forms;
using BinanceExchange.API.Caching;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using BinanceExchange.API.Websockets;

namespace SignalsTest
{
    public class Form1 : Form
    {
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            // Runs only on explicit disposal, not from a finalizer, and after base cleanup;
            // Environment.Exit ends the process even while other foreground threads still run.
            if (disposing) Environment.Exit(0);
        }
    }
}
