using System;
using System.Diagnostics;
using System.IO;
using CalriVia;
using CalriVia.FastComClass;

/// <summary>
/// A folder of serial ports (COM_PORTS) with the device stand-in of stubs/ answering on one of them.
/// </summary>
public sealed class DeviceStandIn : IDisposable
{
    public readonly string Ports = Path.Combine(Path.GetTempPath(), "com-" + Guid.NewGuid().ToString("N"));
    private Process device;

    public DeviceStandIn()
    {
        Directory.CreateDirectory(Ports);
        Environment.SetEnvironmentVariable("COM_PORTS", Ports);
    }

    public DeviceStandIn(string port, int address, string name, string version) : this()
    {
        Start(port, address, name, version);
    }

    public void Start(string port, int address, string name, string version)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modbus-device");
        var info = new ProcessStartInfo(exe, port + " " + address + " " + name + " " + version)
        { UseShellExecute = false, RedirectStandardOutput = true };
        info.EnvironmentVariables["COM_PORTS"] = Ports;
        device = Process.Start(info);
        device.StandardOutput.ReadLine();    // printed once the port is linked
    }

    /// <summary>
    /// Sends a question on the port and returns the reply as read, CRC included.
    /// </summary>
    public static BufferT<byte> Exchange(FastComClass port, BufferT<byte> question)
    {
        byte[] reply = new byte[256];
        uint count;
        port.ClearAll();
        port.Write(question.Bytes);
        port.WaitToEndWrite(question.Length);
        port.Read(ref reply, out count, 200);
        return new BufferT<byte>(reply, (int)count);
    }

    public void Stop()
    {
        if (device == null) return;
        if (!device.HasExited) device.Kill();
        device.WaitForExit();
        device = null;
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(Ports, true);
    }
}
