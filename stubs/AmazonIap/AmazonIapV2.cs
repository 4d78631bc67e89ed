// Stand-in for the Amazon In-App Purchasing plugin for Unity (namespace
// com.amazon.device.iap.cpt). There is no Amazon Appstore on this machine, so it answers unpaid:
// product data and purchase updates come back "NOT_SUPPORTED", every purchase comes back
// "FAILED" without a receipt, and a fulfilment is only recorded. Answers reach the listeners the
// game added on the engine's main loop, in a later frame, as the plugin's native side sends them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
    public delegate void PurchaseResponseDelegate(PurchaseResponse response);
    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse response);
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);

    public interface IAmazonIapV2
    {
        RequestOutput GetProductData(SkusInput input);
        RequestOutput Purchase(SkuInput input);
        RequestOutput GetPurchaseUpdates(ResetInput input);
        void NotifyFulfillment(NotifyFulfillmentInput input);
        void AddPurchaseResponseListener(PurchaseResponseDelegate listener);
        void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener);
        void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener);
    }

    public class SkusInput
    {
        public List<string> Skus { get; set; }
    }

    public class SkuInput
    {
        public string Sku { get; set; }
    }

    public class ResetInput
    {
        public bool Reset { get; set; }
    }

    public class NotifyFulfillmentInput
    {
        public string ReceiptId { get; set; }
        public string FulfillmentResult { get; set; }
    }

    public class RequestOutput
    {
        public string RequestId { get; set; }

        public string ToJson()
        {
            return AmazonJson.Object("requestId", RequestId);
        }
    }

    public class AmazonUserData
    {
        public string UserId { get; set; }
        public string Marketplace { get; set; }
    }

    public class PurchaseReceipt
    {
        public string ReceiptId { get; set; }
        public string Sku { get; set; }
    }

    public class ProductData
    {
        public string Sku { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
    }

    public class PurchaseResponse
    {
        public string RequestId { get; set; }
        public AmazonUserData AmazonUserData { get; set; }
        public PurchaseReceipt PurchaseReceipt { get; set; }
        public string Status { get; set; }

        public string ToJson()
        {
            return AmazonJson.Object("requestId", RequestId, "status", Status);
        }
    }

    public class GetPurchaseUpdatesResponse
    {
        public string RequestId { get; set; }
        public AmazonUserData AmazonUserData { get; set; }
        public List<PurchaseReceipt> Receipts { get; set; }
        public string Status { get; set; }
        public bool HasMore { get; set; }

        public string ToJson()
        {
            // This ToJson writes hasMore as a quoted string and leaves out the receipts and user
            // data, unlike the plugin's, which serializes every field with hasMore as a boolean.
            return AmazonJson.Object("requestId", RequestId, "status", Status, "hasMore", HasMore ? "true" : "false");
        }
    }

    public class GetProductDataResponse
    {
        public string RequestId { get; set; }
        public Dictionary<string, ProductData> ProductDataMap { get; set; }
        public List<string> UnavailableSkus { get; set; }
        public string Status { get; set; }

        public string ToJson()
        {
            return AmazonJson.Object("requestId", RequestId, "status", Status, "unavailableSkus", string.Join(",", UnavailableSkus ?? new List<string>()));
        }
    }

    public class AmazonIapV2Impl : IAmazonIapV2
    {
        const string NotSupported = "NOT_SUPPORTED";
        const string Failed = "FAILED";

        static readonly AmazonIapV2Impl instance = new AmazonIapV2Impl();
        public static IAmazonIapV2 Instance { get { return instance; } }

        readonly List<PurchaseResponseDelegate> purchaseListeners = new List<PurchaseResponseDelegate>();
        readonly List<GetPurchaseUpdatesResponseDelegate> updatesListeners = new List<GetPurchaseUpdatesResponseDelegate>();
        readonly List<GetProductDataResponseDelegate> productDataListeners = new List<GetProductDataResponseDelegate>();
        readonly List<string> fulfilled = new List<string>();

        /// <summary>The receipt ids reported fulfilled, oldest first.</summary>
        public IList<string> Fulfilled
        {
            get { lock (fulfilled) return fulfilled.ToArray(); }
        }

        public RequestOutput GetProductData(SkusInput input)
        {
            RequestOutput output = NewRequest();
            // Every requested SKU comes back unavailable with an empty product map in this stub,
            // where the real plugin fills the map from the Appstore and lists only the SKUs it
            // cannot find.
            GetProductDataResponse response = new GetProductDataResponse
            {
                RequestId = output.RequestId,
                ProductDataMap = new Dictionary<string, ProductData>(),
                UnavailableSkus = input.Skus == null ? new List<string>() : new List<string>(input.Skus),
                Status = NotSupported,
            };
            AmazonMainLoop.Post(() => { foreach (var l in productDataListeners.ToArray()) l(response); });
            return output;
        }

        public RequestOutput Purchase(SkuInput input)
        {
            RequestOutput output = NewRequest();
            PurchaseResponse response = new PurchaseResponse { RequestId = output.RequestId, Status = Failed };
            AmazonMainLoop.Post(() => { foreach (var l in purchaseListeners.ToArray()) l(response); });
            return output;
        }

        public RequestOutput GetPurchaseUpdates(ResetInput input)
        {
            RequestOutput output = NewRequest();
            GetPurchaseUpdatesResponse response = new GetPurchaseUpdatesResponse
            {
                RequestId = output.RequestId,
                Receipts = new List<PurchaseReceipt>(),
                Status = NotSupported,
            };
            AmazonMainLoop.Post(() => { foreach (var l in updatesListeners.ToArray()) l(response); });
            return output;
        }

        public void NotifyFulfillment(NotifyFulfillmentInput input)
        {
            lock (fulfilled) fulfilled.Add(input.ReceiptId + " " + input.FulfillmentResult);
        }

        public void AddPurchaseResponseListener(PurchaseResponseDelegate listener)
        {
            purchaseListeners.Add(listener);
        }

        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener)
        {
            updatesListeners.Add(listener);
        }

        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener)
        {
            productDataListeners.Add(listener);
        }

        static RequestOutput NewRequest()
        {
            return new RequestOutput { RequestId = Guid.NewGuid().ToString() };
        }
    }

    internal static class AmazonJson
    {
        /// <summary>A flat JSON object of string values, from name, value pairs.</summary>
        internal static string Object(params string[] pairs)
        {
            StringBuilder json = new StringBuilder("{");
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                if (i > 0) json.Append(',');
                json.Append(Quote(pairs[i])).Append(':').Append(Quote(pairs[i + 1]));
            }
            return json.Append('}').ToString();
        }

        static string Quote(string s)
        {
            if (s == null) return "null";
            StringBuilder q = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') q.Append('\\').Append(c);
                else if (c < ' ') q.Append("\\u").Append(((int)c).ToString("x4"));
                else q.Append(c);
            }
            return q.Append('"').ToString();
        }
    }

    /// <summary>Hands the plugin's answers to the game in the engine's next frame.</summary>
    public class AmazonMainLoop : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();
        static AmazonMainLoop host;

        internal static void Post(Action answer)
        {
            answers.Enqueue(answer);
            if (host == null)
            {
                GameObject go = new GameObject("AmazonIapV2");
                DontDestroyOnLoad(go);
                host = go.AddComponent<AmazonMainLoop>();
            }
        }

        void Update()
        {
            int count = answers.Count;
            Action answer;
            while (count-- > 0 && answers.TryDequeue(out answer))
            {
                answer();
            }
        }
    }
}
