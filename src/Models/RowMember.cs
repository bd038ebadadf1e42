/*
 * One device row in ListMain's collection: model name, IP address, band code, a check value and an
 * ageing counter. It raises PropertyChanged through Livet's NotificationObject so bound views
 * refresh. Backup and RollBack save and restore the displayed fields through the parent list's
 * single RollBack row. The remaining methods look up, add or remove this row in the parent's
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Livet;

namespace VeldaLix.Models
{
    public sealed class RowMember : NotificationObject
    {
        private ListMain m_parentObserval;

        /// <summary>
        /// RowMember constructor
        /// </summary>
        /// <param name="parent">Parent list</param>
        public RowMember(ListMain parent)
        {
            // The parent supplies the shared RollBack row and the collection used below. Backup
            // and RollBack do nothing without a parent, while the collection methods read it
            // directly.
            m_parentObserval = parent;

            DelCounter = 0;
        }

        private string _ModelNameRow;
        public string ModelNameRow
        {
            get
            {
                return _ModelNameRow;
            }
            set
            {
                // Each setter skips equal values, so PropertyChanged is raised only on a real
                // change.
                if (_ModelNameRow == value)
                    return;

                _ModelNameRow = value;
                RaisePropertyChanged("ModelNameRow");
            }
        }

        private string _IpAdrRow;
        public string IpAdrRow
        {
            get
            {
                return _IpAdrRow;
            }
            set
            {
                if (_IpAdrRow == value)
                    return;

                _IpAdrRow = value;
                RaisePropertyChanged("IpAdrRow");
            }
        }

        private string _BandCodeRow;
        public string BandCodeRow
        {
            get
            {
                return _BandCodeRow;
            }
            set
            {
                if (_BandCodeRow == value)
                    return;

                _BandCodeRow = value;
                RaisePropertyChanged("BandCodeRow");
            }
        }

        private int _ChkNumRow;
        public int ChkNumRow
        {
            get
            {
                return _ChkNumRow;
            }
            set
            {
                if (_ChkNumRow == value)
                    return;

                _ChkNumRow = value;
                RaisePropertyChanged("ChkNumRow");
            }
        }

        /// <summary>
        /// DelCounter props
        /// </summary>
        private int m_DelCounter;
        /// <summary>
        /// Ageing counter run by ListMain: DellMarkStart raises it, ChgList resets it, and
        /// DellMarkEnd removes the row once it is above 6.
        /// </summary>
        public int DelCounter
        {
            get { return m_DelCounter; }
            set
            {
                if (m_DelCounter == value)
                    return;

                m_DelCounter = value;
                RaisePropertyChanged("DelCounter");
            }
        }

        /// <summary>
        /// Backup this RowMember properties	
        /// This method is used to perform a Cancel transaction on the original object
        /// </summary>
        public void Backup()
        {
            // Copies the four displayed fields into the parent's one RollBack row; DelCounter is
            // not saved. A later Backup from any row of the same list overwrites this snapshot.
            if (m_parentObserval != null)
            {
                m_parentObserval.RollBack.ChkNumRow = this.ChkNumRow;
                m_parentObserval.RollBack.IpAdrRow = this.IpAdrRow;
                m_parentObserval.RollBack.ModelNameRow = this.ModelNameRow;
                m_parentObserval.RollBack.BandCodeRow = this.BandCodeRow;
            }
        }

        /// <summary>
        /// RollBack the original object on Cancel operation
        /// </summary>
        public void RollBack()
        {
            if (m_parentObserval != null)
            {
                // Restores the four fields from the parent's snapshot, which holds whichever row
                // was backed up last, and raises a notification for each field that changes.
                this.ChkNumRow = m_parentObserval.RollBack.ChkNumRow;
                this.IpAdrRow = m_parentObserval.RollBack.IpAdrRow;
                this.ModelNameRow = m_parentObserval.RollBack.ModelNameRow;
                this.BandCodeRow = m_parentObserval.RollBack.BandCodeRow;
            }
        }

        /// <summary>
        /// This method returns true if this is part of the observable collection
        /// </summary>
        /// <returns>TRUE: RowMember is present in the collection</returns>
        public bool IsIncludedInMainCollection()
        {
            // Checks this exact row against the parent's current collection, which DellMarkEnd may
            // have pruned.
            return m_parentObserval.ObserCollectList.Contains(this);
        }

        /// <summary>
        /// Add this to Main collection
        /// </summary>
        public void AddThisToMainCollection()
        {
            // Appends directly to the parent's collection, without the LISTMAX limit or the IP
            // lookup that ListMain.ChgList uses.
            m_parentObserval.ObserCollectList.Add(this);
        }

        /// <summary>
        /// Remove this from Main collection
        /// </summary>
        public void RemoveThisFromMainCollection()
        {
            m_parentObserval.ObserCollectList.Remove(this);
        }
    }
}
