using System;
using System.Collections.Generic;
using System.Linq;
using ETMath;
using ETMath.Extensions;


namespace CyreRia
{
    public class BoundedStack<T>
    {
        protected int m_upper_bound { get; set; }
        public int UpperBound { get { return m_upper_bound; } }
        protected int Top { get; set; }

        protected int m_count = 0;
        public int Count { get { return m_count; } }

        protected T[] DataSource;


        /// <summary>
        /// Capacity is fixed here; with a bound of zero the modulo in Push throws
        /// DivideByZeroException.
        /// </summary>
        public BoundedStack(int a_upper_bound)
        {
            m_upper_bound = a_upper_bound;
            DataSource = new T[UpperBound];
            // Starting at -1 makes the first Push land in slot 0.
            Top = -1;
        }

        public void Push(T a_next_element)
        {
            // The buffer is circular: once full, each Push overwrites the oldest entry and Count
            // stays at the bound. With bound 3, four pushes put Top at 0, 1, 2, 0, so the fourth
            // replaces the first.
            m_count = Math.Min(m_count + 1, UpperBound);
            Top = (Top + 1) % UpperBound;
            DataSource[Top] = a_next_element;
        }

        public T Peek(T a_next_element)
        {
            if (m_count == 0)
            {
                throw new Exception("Stack is Empty");
            }
            // Returns the newest element without removing it.
            return DataSource[Top];
        }


        public T Pop()
        {
            if (m_count == 0)
            {
                throw new Exception("Stack is Empty");
            }
            m_count = Math.Max(m_count - 1, 0);
            Top = (Top - 1).Modulus(UpperBound);
            // Top has already stepped back, so Top + 1 reads the slot just stepped off.
            return DataSource[(Top + 1) % UpperBound];
        }

        public void Clear()
        {
            // Only the count is reset; Top and the stored elements are left as they are.
            m_count = 0;
        }
    }
}
