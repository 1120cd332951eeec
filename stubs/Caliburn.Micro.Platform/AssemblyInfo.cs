// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers (views write
// xmlns:cal="http://www.caliburnproject.org" to reach cal:Message.Attach, cal:View.Model and the rest).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://www.caliburnproject.org", "cal")]
