/*
 * Holds the address book demo's private state: the contacts, their pictures, a scroll view and
 * layout values. Rows are 150 units tall, and at most 50 contacts are drawn.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
    {
        #region Private Variables

        private     float   m_eachColumnWidth;  
        
        private     AddressBookContact[]            m_contactsInfo;

        private     Texture[]                       m_contactPictures;

        private     GUIScrollView                   m_contactsScrollView;

        private     float   m_eachRowHeight         = 150f;

        private     int     m_maxContactsToRender   = 50;

        #endregion
    }
}
