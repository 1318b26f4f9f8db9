// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security); the real Unity IAP
// cannot run here. Validate checks a Google Play receipt's RSA signature against the Google public key
// it was given; with no key (the stand-in tangles hold none) or a receipt it cannot check, it throws
// IAPSecurityException, so no receipt passes without a valid signature.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidPublicKeyException : IAPSecurityException
    {
        public InvalidPublicKeyException(string message) : base(message)
        {
        }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException(string message) : base(message)
        {
        }
    }

    public class InvalidSignatureException : IAPSecurityException
    {
        public InvalidSignatureException(string message) : base(message)
        {
        }
    }

    public class StoreNotSupportedException : IAPSecurityException
    {
        public StoreNotSupportedException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;
        private readonly byte[] _appleRootCert;
        private readonly string _appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
            _appleRootCert = appleRootCert;
            _appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            var wrapper = MiniJson.JsonDecode(unityIAPReceipt) as Dictionary<string, object>;
            if (wrapper == null
                || !(wrapper.TryGetValue("Store", out var storeValue) && storeValue is string store)
                || !(wrapper.TryGetValue("Payload", out var payloadValue) && payloadValue is string payload))
            {
                throw new InvalidReceiptDataException("The receipt is not a Unity IAP receipt.");
            }

            switch (store)
            {
                case GooglePlay.Name:
                    return new IPurchaseReceipt[] { ValidateGoogle(payload) };
                case AppleAppStore.Name:
                case MacAppStore.Name:
                    if (_appleRootCert == null || _appleRootCert.Length == 0)
                    {
                        throw new InvalidPublicKeyException("No Apple root certificate.");
                    }
                    // Once a certificate is given, Apple and Mac receipts always fail here. Unity
                    // IAP parses them and checks them against the Apple root certificate.
                    throw new InvalidSignatureException("Apple receipts cannot be verified here.");
                default:
                    throw new StoreNotSupportedException($"Receipts of {store} are not validated.");
            }
        }

        private GooglePlayReceipt ValidateGoogle(string payload)
        {
            if (_googlePublicKey == null || _googlePublicKey.Length == 0)
            {
                throw new InvalidPublicKeyException("No Google Play public key.");
            }

            var payloadWrapper = MiniJson.JsonDecode(payload) as Dictionary<string, object>;
            if (payloadWrapper == null
                || !(payloadWrapper.TryGetValue("json", out var jsonValue) && jsonValue is string json)
                || !(payloadWrapper.TryGetValue("signature", out var signatureValue) && signatureValue is string signature))
            {
                throw new InvalidReceiptDataException("The Google Play payload has no json or signature.");
            }

            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                throw new InvalidSignatureException("The signature is not base64.");
            }

            bool valid;
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(_googlePublicKey, out _);
                    valid = rsa.VerifyData(Encoding.UTF8.GetBytes(json), signatureBytes, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (CryptographicException e)
            {
                throw new InvalidPublicKeyException(e.Message);
            }
            if (!valid)
            {
                throw new InvalidSignatureException("The Google Play signature does not match.");
            }

            var purchase = MiniJson.JsonDecode(json) as Dictionary<string, object>;
            if (purchase == null)
            {
                throw new InvalidReceiptDataException("The Google Play purchase data is not JSON.");
            }
            // The purchase's packageName is not compared with the bundle id given to the
            // constructor. Unity IAP makes that comparison for Google Play receipts and rejects a
            // mismatch.
            purchase.TryGetValue("productId", out var productId);
            purchase.TryGetValue("orderId", out var orderId);
            purchase.TryGetValue("purchaseTime", out var purchaseTime);
            var date = purchaseTime is long ms ? DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime : DateTime.MinValue;
            return new GooglePlayReceipt(productId as string, orderId as string, date);
        }
    }
}
