/*
 * Contract between the window and a map source. The window reads DsNames, subscribes to the events
 * and calls Start, and the source then reports text, image pieces at given positions, errors and
 * completion.
 */
using System;
using System.Drawing;

namespace CityView
{
	internal delegate void OutputTextDelegate(string text);
	internal delegate void DrawImageDelegate(Image image, int x, int y);
	internal delegate void OutputMessageDelegate(string text, string caption);
	internal delegate void FinishDelegate();

	internal interface ICityView
	{
		event OutputTextDelegate OutputTextEvent;
		event DrawImageDelegate DrawImageEvent;
		event OutputMessageDelegate OutputMessageEvent;
		event FinishDelegate FinishEvent;

		DataSourceName[] DsNames { get; }

		void Start(string city, string state, string country, string scale, int cx, int cy, string dsName);
	}
}
