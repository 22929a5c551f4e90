/*
 * Unity UI panel that lists the locally recorded orders from LocalOrderModule. Show creates the
 * OrderHistoryPanel prefab from Resources under the given transform or, when that is missing,
 * under the first Canvas found. Awake caches the row container and hides the OrderItem template,
 * and Start fills the list. Each order is bound through OrderItem.Setup to an existing row whose
 * orderInfo has the same id, or to a new clone of the template; the back button destroys the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CoreKit.Module
{
    public class OrderHistoryPanel : MonoBehaviour
    {
        private GameObject _orderItemProto;
        private Transform _itemContainer;
        private Text _tipsText;

        void Awake()
        {
            // These are fixed names in the prefab hierarchy; if one is missing, Find returns null
            // and the next call throws.
            _itemContainer = transform.Find("Table/Viewport/Content");
            _orderItemProto = _itemContainer.Find("OrderItem").gameObject;
            // The template stays inactive so it never shows as a row itself; each clone is
            // activated on its own.
            _orderItemProto.SetActive(false);

            _tipsText = transform.Find("BottomBar/Tips").GetComponent<Text>();
            transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.AddListener(OnClick_Close);
        }

        void Start()
        {
            Refresh();
        }

        public static OrderHistoryPanel Show(Transform root)
        {
            if (!root)
            {
                // Fallback when no root is given: FindObjectOfType returns some active Canvas, not
                // a chosen one.
                var canvas = FindObjectOfType<Canvas>();
                if (canvas)
                {
                    root = canvas.transform;
                }
            }
            if (!root)
            {
                Debug.LogError("Root Transform Not Exist!");
                return null;
            }
            return Instantiate(Resources.Load<GameObject>("OrderHistoryPanel"), root).GetComponent<OrderHistoryPanel>();
        }

        private void Refresh()
        {
            // Every row is hidden before the orders are bound again.
            for (int i = 0; i < _itemContainer.childCount; i++)
            {
                _itemContainer.GetChild(i).gameObject.SetActive(false);
            }
            if (LocalOrderModule.Instance.orders == null) return;
            foreach (var order in LocalOrderModule.Instance.orders)
            {
                GetOrderItem(order.orderId).Setup(order);
            }
        }

        OrderItem GetOrderItem(string orderId)
        {
            // Scans the children from index 1, activating each one it reaches, and returns the
            // first whose bound order has this id; with no match a new row is cloned from the
            // template.
            for (int i = 1; i < _itemContainer.childCount; i++)
            {
                var item = _itemContainer.GetChild(i).GetComponent<OrderItem>();
                item.gameObject.SetActive(true);
                if (item.orderInfo?.orderId == orderId)
                {
                    return item;
                }
            }
            var newItem = Instantiate(_orderItemProto, _itemContainer).GetComponent<OrderItem>();
            newItem.gameObject.SetActive(true);
            return newItem;
        }

        public void OnClick_Close()
        {
            // Destroys the whole panel; the next Show builds a fresh one and reads the orders
            // again.
            Destroy(gameObject);
        }
    }
}
