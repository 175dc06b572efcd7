/*
 * A clickable page-indicator element whose setters keep the visuals in step with its state. It
 * toggles on/off images, shows its stored zero-based index as a one-based label, and recolors that
 * label while showing a notification badge. A click finds an IndexManager among its parents and
 * passes this element's index to it, or logs an error if none exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class Indexer : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image   onImage     ;
    [SerializeField]
    private Image   offImage    ;
    
    #region abilitar e desabilitar aviso de nova funcionalidade
    [SerializeField]
    private TextMeshProUGUI numberText;

    [Space,SerializeField]
    private Image   notificationImage   ;
    [SerializeField]
    private Color   hasNotificationNumberColor;
    [SerializeField]
    private Color   noNotificationNumberColor;

    private bool m_isOn;

    /// <summary>
    /// Setting this field directly skips the label update, so use indexNumber instead.
    /// </summary>
    [SerializeField,HideInInspector]
    private int     m_indexNumber       ;

    /// <summary>
    /// Odin calls SetNotificationState when this is edited in the inspector, so the badge and label
    /// color follow the checkbox.
    /// </summary>
    [SerializeField,OnValueChanged("SetNotificationState")]
    private bool    m_hasNotification   ;

    public bool isOn
    {
        get { return m_isOn; }
        set { SetState( value ); }
    }

    public int indexNumber
    {
        get { return m_indexNumber; }
        set { SetIndex( value ); }
    }
    
    public bool hasNotification
    {
        get { return m_hasNotification; }
        set { SetNotificationState( value ); }
    }

    private void SetNotificationState(bool state)
    {
        Debug.Log("SetNotificationState");
        m_hasNotification = state;
        numberText.color = state ? hasNotificationNumberColor : noNotificationNumberColor;
        notificationImage.enabled = state;
    }

    private void SetIndex( int number )
    {
        m_indexNumber = number;
        // The label is one-based: index 0 shows "1" and index 4 shows "5".
        numberText.text = ( number + 1 ).ToString();
    }

    private void SetState( bool state )
    {
        m_isOn = state;
        onImage.enabled = state;
        // Only one of the two images is visible at a time.
        offImage.enabled = !state;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The parent is looked up again on every click, not cached.
        IndexManager indexManager = GetComponentInParent<IndexManager>();
        if (indexManager != null)
        {
            indexManager.SetIndex(indexNumber);
        }
        else
        {
            Debug.LogErrorFormat("\"{0}\" não encontrado no objeto pai", typeof(IndexManager).Name);
        }
    }
    #endregion
}
