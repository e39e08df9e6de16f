/*
 * Base for the map sources: Start copies the request into protected fields and queues Run on the
 * thread pool, where the subclass's OnGetTiledImage fetches and draws. Every event goes through
 * Control.Invoke on the constructor's control, so handlers run on that control's thread while the
 * worker waits for each one to return. Run turns any exception into a message whose caption is the
 * source's ToString, such as "MapPoint".
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CityView
{
	internal abstract class CCityView : ICityView
	{
		private Control m_control;
		protected string m_city;
		protected string m_state;
		protected string m_country;
		protected string m_scale;
		protected int m_cx;
		protected int m_cy;
		protected string m_dsName;

		public event OutputTextDelegate OutputTextEvent;
		public event DrawImageDelegate DrawImageEvent;
		public event OutputMessageDelegate OutputMessageEvent;
		public event FinishDelegate FinishEvent;

		protected CCityView(Control control)
		{
			m_control = control;
		}

		public abstract DataSourceName[] DsNames { get; }

		public virtual void Start(string city, string state, string country, string scale, int cx, int cy, string dsName)
		{
			m_city = city;
			m_state = state;
			m_country = country;
			m_scale = scale;
			m_cx = cx;
			m_cy = cy;
			m_dsName = dsName;
			// The fetch runs on a worker thread; its events reach the form through m_control.
			ThreadPool.QueueUserWorkItem(new WaitCallback(Run));
		}

		protected abstract void OnGetTiledImage();

		private void Run(object state)
		{
			try
			{
				OnGetTiledImage();
			}
			catch (Exception ex)
			{
				Invoke(OutputMessageEvent, ex.Message, ToString());
			}
			finally
			{
				// Sits in finally, so FinishEvent is always the last event, after success and
				// failure alike.
				Invoke(FinishEvent);
			}
		}

		protected void CallOutputTextEvent(string text)
		{
			Invoke(OutputTextEvent, text);
		}

		protected void CallDrawImageEvent(Image image, int x, int y)
		{
			// Waits for the handler, since the caller disposes the image afterwards.
			Invoke(DrawImageEvent, image, x, y);
		}

		private void Invoke(Delegate handler, params object[] args)
		{
			// With no subscriber the event is simply not raised.
			if (handler != null)
				m_control.Invoke(handler, args);
		}
	}
}
