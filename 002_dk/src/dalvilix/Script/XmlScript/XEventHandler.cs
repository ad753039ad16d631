/*
 * Connects script statements to .NET events. Evaluating an XEventHandler yields a plain
 * EventHandler, made by an XInstanceEventHandler that keeps the context and forwards each event to
 * handleevent. XInstanceEvent wraps one event on one object. EventHandler delegates added through
 * it are gathered in a private chain, which is hooked to the real event through one bridge
 * delegate; other delegates go straight to the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Reflection;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XEventHandler : XFunction
	{
		static string senderargname = "_Sender_";
		static string eventargsname = "_EventArgs_";
		
		private string ContextId 
		{
			get
			{
				return "__EventHandler__"+Id.ToString();
			}
		}
		private Guid Id = System.Guid.NewGuid();
		
		public XEventHandler() : base() {}
		public XEventHandler(params object[] stmts) : base()
		{
			AddOperands(stmts);
		}
		
		/// <summary>
		/// Runs the operands in order with the sender and event arguments stored under the two
		/// context keys. Earlier values under those keys are saved and put back in finally, so a
		/// handler that fires inside another leaves the outer values intact. An exception,
		/// including a failed XFunction cast, skips the remaining statements and does not reach the
		/// event source.
		/// </summary>
		public void handleevent(object sender, EventArgs e, IDictionary context)
		{
			object sender_bak = context[senderargname];
			object eventargs_bak = context[eventargsname];
			try
			{
				context[senderargname] = sender;
				context[eventargsname] = e;
				foreach (object o in Operands)
				{			
					((XFunction)o).Get(context);
				}
			}
			catch (Exception)
			{}
			finally
			{
				context[senderargname] = sender_bak;
				context[eventargsname] = eventargs_bak;
			}
		}					                      
		
		protected override object getvalue(IDictionary context)
		{
			
			return GetEventHandler(context);
		}
		
		/// <summary>
		/// The first evaluation builds the wrapper bound to the context given then, and later ones
		/// give the same delegate, so a handler added through one can be removed through another.
		/// </summary>
		private XInstanceEventHandler xinsteventh;
		private Delegate GetEventHandler(IDictionary context)
		{
			if (xinsteventh == null)
				 xinsteventh = new XInstanceEventHandler(context,this);
			return xinsteventh.GetEventHandler();
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
	}
	
	public class XInstanceEvent
	{
	    private EventInfo ei;
	    private object instance;
	    private Delegate theDel;
	
	    public XInstanceEvent(EventInfo ei, object instance)
	    {
	        this.ei = ei;
	        this.instance = instance;
	        initDelegate();
	    }
	    public XInstanceEvent(object instance, string eventname)
	    {
	        this.instance = instance;
	        this.ei = instance.GetType().GetEvent(eventname);
	        initDelegate();
	    }
	    /// <summary>
	    /// theDel stays null when the event was not found or no theEventHandler overload fits its
	    /// delegate type.
	    /// </summary>
	    private void initDelegate()
	    {
	        theDel = ei == null ? null : GetGDelegate(ei);
	    }
	    private MethodInfo GetGenEventHandlerMethod<T>()
	       where T : EventArgs
	    {
	        return GetType().GetMethod("theTypedEventHandler").MakeGenericMethod(typeof(T));
	    }
	    /// <summary>
	    /// The parameter types of the delegate's Invoke method choose the theEventHandler overload.
	    /// The delegate is bound to this instance, so each XInstanceEvent gets its own bridge.
	    /// </summary>
	    private Delegate GetGDelegate(EventInfo eventInfo)
	    {
	        Type EvHandlerType = eventInfo.EventHandlerType;
	
	        Type[] typeParams = EvHandlerType.GetMethod("Invoke")
	                                         .GetParameters()
	                                         .Select(p => p.ParameterType)
	                                         .ToArray();
	        MethodInfo invokeMethod = this.GetType().GetMethod("theEventHandler", typeParams);
	
	        // A delegate type not shaped (object, EventArgs) gets none; its handlers are attached directly.
	        return invokeMethod == null ? null : Delegate.CreateDelegate(EvHandlerType, this, invokeMethod);
	    }
	
	    /// <summary>
	    /// Does nothing unless the event is valid. An EventHandler joins the private chain when a
	    /// bridge exists, and the bridge is attached to the target only when the chain goes from
	    /// empty to non-empty, so two additions subscribe once. Any other delegate goes straight
	    /// onto the event.
	    /// </summary>
	    public static XInstanceEvent operator +(XInstanceEvent instanceevent, Delegate del)
	    {
	        if (instanceevent.isValid)
	        {
	            EventHandler eh = del as EventHandler;
	            if (eh == null || instanceevent.theDel == null)
	            {
	                instanceevent.ei.AddEventHandler(instanceevent.instance, del);
	            }
	            else
	            {
	                bool needAddEventHandler = instanceevent.handler == null;
	                instanceevent.handler += eh;
	                if (needAddEventHandler)
	                {
	                    instanceevent.ei.AddEventHandler(instanceevent.instance, instanceevent.theDel);
	                }
	            }
	        }
	        return instanceevent;
	    }
	    /// <summary>
	    /// Works like the + operator in reverse: the bridge is detached from the target event once
	    /// the chain becomes empty.
	    /// </summary>
	    public static XInstanceEvent operator -(XInstanceEvent instanceevent, Delegate del)
	    {
	        if (instanceevent.isValid)
	        {
	            EventHandler eh = del as EventHandler;
	            if (eh == null || instanceevent.theDel==null)
	            {
	                instanceevent.ei.RemoveEventHandler(instanceevent.instance, del);
	            }
	            else
	            {
	                instanceevent.handler -= eh;
	                if (instanceevent.handler == null)
	                {
	                    instanceevent.ei.RemoveEventHandler(instanceevent.instance, instanceevent.theDel);
	                }
	            }
	        }
	        return instanceevent;
	    }
	    public bool isValid
	    {
	        get
	        {
	            return (ei != null);
	        }
	    }
	    private event EventHandler handler;
	    /// <summary>
	    /// This is the bridge method bound into theDel. It forwards the event to whatever is left
	    /// in the chain.
	    /// </summary>
	    public void theEventHandler(object sender, EventArgs e)
	    {
	        if (handler != null)
	        {
	            handler(sender,e);
	        }
	    }
	}
	
	/// <summary>
	/// Pairs an XEventHandler with the context it was first evaluated in. The event source can then
	/// call a two-argument delegate while the statements still see that context.
	/// </summary>
	public class XInstanceEventHandler
	{
	    private IDictionary context;
	    private XEventHandler handler;
	    private EventHandler eh = null;
	    public XInstanceEventHandler(IDictionary context, XEventHandler handler)
	    {
	        this.context = context;
	        this.handler = handler;
	    }
	    public void handleevent(object sender, EventArgs e)
	    {
	        handler.handleevent(sender,e,context);
	    }
	    public EventHandler GetEventHandler()
	    {
	        if (eh == null)
	            eh = new EventHandler(handleevent);
	        return eh;
	    }
	}
}
