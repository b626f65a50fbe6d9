#!/usr/bin/env bash
# Prints export lines for a fresh merchant key pair and a fresh key pair for the stand-in server
# (stubs/SxGateway): private keys as PKCS#8 DER, public keys as SubjectPublicKeyInfo DER, in base64.
# Use: eval "$(bash stubs/keys.sh)"
set -euo pipefail
pair() {
    local der
    der=$(openssl genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 2>/dev/null | openssl pkcs8 -topk8 -nocrypt -outform DER | base64 -w0)
    echo "$der $(base64 -d <<<"$der" | openssl pkey -inform DER -pubout -outform DER | base64 -w0)"
}
read -r merchant_private merchant_public < <(pair)
read -r server_private server_public < <(pair)
echo "export SXPAY_PRIVATE_KEY=$merchant_private"
echo "export SXPAY_PUBLIC_KEY=$server_public"
echo "export SXGATEWAY_PRIVATE_KEY=$server_private"
echo "export SXGATEWAY_MERCHANT_KEY=$merchant_public"
