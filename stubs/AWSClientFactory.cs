// Stand-in for Amazon.AWSClientFactory of the AWS SDK 2.x, which is no longer served: it hands on to
// the AmazonS3Client of AWSSDK.S3 3.7.
using Amazon.S3;

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static IAmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey, AmazonS3Config config)
        {
            return new AmazonS3Client(awsAccessKey, awsSecretAccessKey, config);
        }
    }
}
