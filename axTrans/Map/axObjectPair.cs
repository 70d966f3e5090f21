
namespace axTrans.Map
{
	//Class used to create Pair object to store input and output elements
	public class axObjectPair
	{
		/// <summary>
		/// Holds any two objects untyped; callers must cast when reading them.
		/// </summary>
		public axObjectPair(object First, object Second)
		{
			m_First = First;
			m_Second = Second;
		}

		private object m_First    = null;
		private object m_Second   = null;

		public object First
		{
			get 
			{ 
				return m_First;  
			}
			set 
			{ 
				m_First = value;  
			}
		}

		public object Second
		{
			get 
			{ 
				return m_Second;  
			}
			set 
			{ 
				m_Second = value;  
			}
		}

	}
}
